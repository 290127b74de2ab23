namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml, the view of OptionsDialogData; its OK command
    /// writes the options and closes the dialog.
    /// </summary>
    public partial class OptionsDialog : BaseDialog
    {
        public OptionsDialog()
        {
            this.InitializeComponent();
        }
    }
}
