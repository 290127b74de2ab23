/*
 * Code-behind for a picker dialog of imported actions that filters its list by label and closes on
 * Cancel.
 */
using System.Windows;

using Garvelix.Services.Api;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Animation;
using Garvelix.UI.ViewModel.Dialogs;
using Mvz = Garvelix.UI.ViewModel;

using Garvelix.UI.View.Dialogs.Editor;

namespace Garvelix.UI.View.Dialogs.Picker
{
    /// <summary>
    /// Interaction logic for ImportedActionPickerDialog.xaml
    /// </summary>
    public partial class ImportedActionPickerDialog : BaseEditorDialog
    {
        public ImportedActionPickerDialog()
        {
            InitializeComponent();
        }
		
		/// <summary>
		/// Only AnimButton entries can pass. An empty filter shows all of them; otherwise the label
		/// is upper-cased and the filter is not, so only an upper-case filter can match.
		/// </summary>
		bool ListPanel_Filter(object obj, string filter)
		{
			AnimButton item = obj as AnimButton;
		
			if (item != null)
			{
				if (string.IsNullOrEmpty(filter))
				{
					return true;
				}
		
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}
		
			return false;
		}

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
