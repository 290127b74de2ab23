#region Namespace Imports
/**********************************************************************************************************************/

// Framework

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs.Editor
{
    #region Class: EditCurrentTimeDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for EditCurrentTimeDialog.xaml
    /// </summary>
    public partial class EditCurrentTimeDialog : BaseEditorDialog
    {
        #region Methods

        /// <summary>
        /// Loads the markup and does nothing else; the dialog's fields and controls come from the
        /// paired XAML.
        /// </summary>
        public EditCurrentTimeDialog()
        {
            // Creates the elements declared in the XAML and attaches their handlers, including the
            // close button's Click handler below.
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the close button is clicked and simply closes the window; no value is read,
        /// checked or stored in this handler.
        /// </summary>
        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
