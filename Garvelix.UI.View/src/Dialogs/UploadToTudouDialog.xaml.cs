#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs
{
    #region Class: UploadToTudouDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for UploadToTudouDialog.xaml
    /// </summary>
    public partial class UploadToTudouDialog : BaseDialog
    {
        #region Methods

        /// <summary>
        /// Only loads the paired XAML; the event handlers below are attached by the markup, not in
        /// code.
        /// </summary>
        public UploadToTudouDialog()
        {
            // Creates the declared elements, including the password box, and wires their events to
            // the handlers in this class.
            InitializeComponent();
        }

        private void browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be data-bound, so each
            // change is reported to the base class through OnPasswordChanged instead.
            OnPasswordChanged();
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
