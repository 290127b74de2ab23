namespace Garvelix.UI.View.Dialogs.Picker
{
	using System.Windows;
	using Garvelix.UI.View.Dialogs.Editor;
	using Garvelix.UI.ViewModel.Data;

	/// <summary>
	/// Interaction logic for ActionPickerDialog.xaml
	/// </summary>
	public partial class ActionPickerDialog : BaseEditorDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="ActionPickerDialog"/> class.
		/// </summary>
		public ActionPickerDialog()
		{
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
			// Any BaseDatabaseItem can pass this filter, so other item kinds in the list are kept
			// out.
			var item = obj as BaseDatabaseItem;
			if (item != null)
			{
				// no filter = all
				if (string.IsNullOrEmpty(filter))
				{
					return true;
				}

				// Only the item label is upper-cased, so a filter with lower-case letters never
				// matches.
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Handles the Click event of the CancelButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel just closes the dialog and sets no result here.
			this.Close();
		}
		#endregion
	}
}
