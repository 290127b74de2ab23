/*
 * Code-behind for an editor dialog that loads its XAML-defined content and closes the window when
 * its close button is clicked.
 */
using System.Windows;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Interaction logic for EditRenderLayerDialog.xaml
    /// </summary>
    public partial class EditRenderLayerDialog : BaseEditorDialog
    {
        public EditRenderLayerDialog()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
