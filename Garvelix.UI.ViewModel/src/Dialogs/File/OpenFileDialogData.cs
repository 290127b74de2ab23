namespace Garvelix.UI.ViewModel.Dialogs.File
{
    using System.Windows.Input;

    /// <summary>
    /// Provides data about an open file dialog.
    /// </summary>
    public class OpenFileDialogData : FileDialogData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the dialog allows multiple
        /// file selection.
        /// </summary>
        public bool IsMultiSelect
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the open command.
        /// </summary>
        public ICommand OpenCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public void ShowDialog()
        {
            // This object is itself passed to the dialog service, which reads IsMultiSelect and
            // OpenCommand from it.
            GarvelixViewModel.Instance.Dialogs.ShowOpenFileDialog(this);
        }
    }
}
