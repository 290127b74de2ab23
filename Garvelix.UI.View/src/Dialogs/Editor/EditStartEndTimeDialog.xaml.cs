/*
 * Code-behind for a start and end time editor dialog that loads its layout and closes on the close
 * button.
 */
using System.Windows;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Interaction logic for EditStartEndTimeDialog.xaml
    /// </summary>
    public partial class EditStartEndTimeDialog : BaseEditorDialog
    {
        public EditStartEndTimeDialog()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
