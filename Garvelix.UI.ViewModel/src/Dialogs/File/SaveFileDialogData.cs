namespace Garvelix.UI.ViewModel.Dialogs.File
{
    /// <summary>
    /// A dialog to save a file.
    /// </summary>
    public class SaveFileDialogData
        : FileDialogData
    {
        /// <summary>
        /// Gets the command to execute when hitting the save button.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand { get; set; }

        /// <summary>
        /// Show the dialog.
        /// </summary>
        public void ShowDialog()
        {
            GarvelixViewModel.Instance.Dialogs.ShowSaveFileDialog(this);
        }
    }
}
