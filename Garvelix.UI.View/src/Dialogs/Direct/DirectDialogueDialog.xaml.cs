/*
 * Code-behind that only loads the dialog's XAML on a BaseDirectDialog.
 */
namespace Garvelix.UI.View.Dialogs.Direct
{
    public partial class DirectDialogueDialog : BaseDirectDialog
    {
        public DirectDialogueDialog()
        {
            InitializeComponent();
        }
    }
}
