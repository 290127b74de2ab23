/*
 * Code-behind for a scene-preset picker. The list panel's filter keeps PresetSceneItem entries
 * whose label contains the filter text. Double-clicking a preset acts as pressing OK, and both OK
 * and Cancel only hide the dialog.
 */
using System.Windows;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Data;
namespace Garvelix.UI.View.Dialogs
{
    public partial class NewSceneDialog
    {
        public NewSceneDialog()
        {
            InitializeComponent();
        }
        private bool ListPanel_Filter(object obj, string filter)
        {
            // Entries that are not a PresetSceneItem are always filtered out, even when the filter
            // is empty.
            PresetSceneItem item = obj as PresetSceneItem;

            if (item != null)
            {
                if (string.IsNullOrEmpty(filter))
                {
                    return true;
                }

                // The label is upper-cased here and the list panel hands the filter in upper
                // case, so a match ignores case.
                if (item.Label.ToUpper().Contains(filter))
                {
                    return true;
                }
            }

            return false;
        }
        private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
        {
            if (e.Item is PresetSceneItem)
            {
                OKButton.PerformClick();
            }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel do the same thing here, so these handlers do not record which button
            // was pressed.
            Hide();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
