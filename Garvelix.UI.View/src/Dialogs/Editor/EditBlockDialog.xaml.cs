#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System.Windows;
using System.Windows.Controls;

// Garvelix

using Garvelix.UI.ViewModel;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs.Editor
{
    #region Class: EditBlockDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for EditBlockDialog.xaml
    /// </summary>
    public partial class EditBlockDialog : BaseEditorDialog
    {
        #region Methods

        /// <summary>
        /// Only loads the markup; the dialog's controls are declared in the paired XAML rather than
        /// built here.
        /// </summary>
        public EditBlockDialog()
        {
            // Generated from the XAML; it creates the named elements and hooks up handlers such as
            // CloseButton_Click, so it runs first.
            InitializeComponent();
        }

        /// <summary>
        /// Click handler wired from the markup for the close button; it only calls Close, with no
        /// save or validation step inside this handler.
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
