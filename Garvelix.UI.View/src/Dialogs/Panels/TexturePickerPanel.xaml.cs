namespace Garvelix.UI.View.Dialogs.Panels
{
	using System.Windows;
	using System.Windows.Controls;
	using Garvelix.UI.ViewModel.Data;

	/// <summary>
	/// Interaction logic for TexturePickerPanel.xaml
	/// </summary>
	public partial class TexturePickerPanel : UserControl
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="TexturePickerPanel"/> class.
		/// </summary>
		public TexturePickerPanel()
		{
			// Loads the panel layout declared in XAML.
			this.InitializeComponent();
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Handles the Filter event of the ListPanel control.
		/// </summary>
		/// <param name="obj">The item to filter.</param>
		/// <param name="filter">The filter.</param>
		/// <returns>True if the item passes the filter.</returns>
		private bool ListPanel_Filter(object obj, string filter)
		{
			// Only TextureItem entries can pass, and other objects are always hidden.
			var item = obj as TextureItem;
			if (item != null)
			{
				// no filter = all
				if (string.IsNullOrEmpty(filter))
				{
					return true;
				}

				// The filter is compared against an upper-cased label, so it must already be upper
				// case to match.
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
