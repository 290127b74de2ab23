#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System.Windows;
using System.Windows.Controls;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs
{
    #region Class: UploadToYouTubeDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for UploadToYouTubeDialog.xaml
    /// </summary>
    public partial class UploadToYouTubeDialog : BaseDialog
    {
        #region Methods

        /// <summary>
        /// Loads the paired XAML, which declares the PasswordBox that GetPassword reads and wires
        /// its change event to the handler below.
        /// </summary>
        public UploadToYouTubeDialog()
        {
            InitializeComponent();
        }

        public override string GetPassword()
        {
            // Read at call time straight from the control, so the base class always gets the text
            // as it is at that moment, including the latest keystroke.
            return PasswordBox.Password;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox raises this on every edit; because Password cannot be bound, this call
            // is how the base class learns that the value changed.
            OnPasswordChanged();
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
