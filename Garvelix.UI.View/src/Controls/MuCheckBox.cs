namespace Garvelix.UI.View.Controls
{
	using System.Windows.Controls;

	/// <summary>
	/// Provides a version of a <see cref="CheckBox"/> control that cycles through its states
	/// in its own order when toggled.
	/// </summary>
	public class MuCheckBox : CheckBox
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="MuCheckBox"/> class.
		/// </summary>
		public MuCheckBox()
		{
		}
		#endregion

		#region CheckBox members
		/// <summary>
		/// Called when the <see cref="CheckBox"/> is toggled: unchecked moves to indeterminate
		/// (or checked when not three-state), checked moves to unchecked and indeterminate moves to checked.
		/// </summary>
		protected override void OnToggle()
		{
			// This branch is taken only when the box is definitely unchecked, meaning false rather
			// than null.
			if (!this.IsChecked.GetValueOrDefault() && this.IsChecked.HasValue)
			{
				// When unchecked, the box becomes indeterminate in three-state mode and checked
				// otherwise.
				this.IsChecked = this.IsThreeState ? null : new bool?(true);
			}
			else
			{
				// Checked becomes false because it has a value. Indeterminate (null) becomes true,
				// so the full cycle is unchecked, indeterminate, checked.
				this.IsChecked = new bool?(!this.IsChecked.HasValue);
			}
		}
		#endregion
	}
}
