using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Dialogs.Picker;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.ViewModel.Props
{
	/// <summary>
	/// Provides a property that contains an <see cref="Colour"/> value.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Label = {Label}, Colour = {Colour}")]
	public class ColourProperty : BaseProperty
	{
		#region Fields

		/// <summary>
		/// Backing store for the <see cref="Colour"/> property.
		/// </summary>
		NotifyMember<Colour> m_Colour;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialises a new instance of the <see cref="ColourProperty"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="propertyID">The property identifier.</param>
		/// <param name="typeID">The type identifier.</param>
		/// <param name="label">The label.</param>
		/// <param name="group">The group.</param>
		/// <param name="sortOrder">The sort order.</param>
		/// <param name="hasValue">if set to <c>true</c> has a value.</param>
		/// <param name="colour">The colour.</param>
		public ColourProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, Colour colour)
			: base(owner, propertyID, typeID, label, group, sortOrder, hasValue, true)
		{
			// Two levels are watched: swapping in a new Colour object, and changes inside the
			// current Colour object.
			m_Colour = new NotifyMember<Colour>(this, "Colour", colour);
			m_Colour.Changed += Colour_Changed;
			// This assumes the initial colour is not null; a null colour throws here.
			m_Colour.Value.Changed += Colour_Property_Changed;

			EditCommand = new DelegateCommand(ShowEditDialog);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the colour.
		/// </summary>
		/// <value>The colour.</value>
		public Colour Colour
		{
			get { return m_Colour.Value; }
			set { m_Colour.Value = value; }
		}

		/// <summary>
		/// Gets the edit command.
		/// </summary>
		/// <value>The edit command.</value>
		public System.Windows.Input.ICommand EditCommand { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Shows the edit dialog.
		/// </summary>
		private void ShowEditDialog()
		{
			ColourPickerDialogData data = new ColourPickerDialogData
			{
				OldColour = this.Colour,
				Colour = this.Colour
			};
			data.Picked += (sender, e) =>
			{
				// A new Colour object is assigned rather than the picked one, so a later edit of
				// the picker's instance cannot change this property.
				this.Colour = new Colour(e.Value.Argb);
			};

			data.ShowDialog(true);
		}

		/// <summary>
		/// Called when the colour is changed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;Garvelix.UI.ViewModel.Media.Colour&gt;"/> instance containing the event data.</param>
		private void Colour_Changed(object sender, ChangedEventArgs<Colour> e)
		{
			RaiseColourUpdate();

			// The handler moves from the old colour object to the new one, so edits to a replaced
			// colour no longer reach the engine.
			if (e.OldValue != null)
				e.OldValue.Changed -= Colour_Property_Changed;

			if (e.Value != null)
				e.Value.Changed += Colour_Property_Changed;
		}

		private void Colour_Property_Changed(object sender, System.EventArgs e)
		{
			RaiseColourUpdate();
		}

		private void RaiseColourUpdate()
		{
			// The engine is updated only when sync is not suspended and the API is ready;
			// otherwise the change stays in the view model only.
			if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
			{
				ApiManager.SetColourProperty(this.ID, this.Colour.Argb);
			}
		}
		#endregion
	}
}
