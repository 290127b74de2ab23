#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System.Windows;
using System.Windows.Controls;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs
{
    #region Class: ImportAseDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for ImportAseDialog.xaml
    /// </summary>
    public partial class ImportAseDialog : BaseDialog
    {
        #region Methods

        /// <summary>
        /// Construction is limited to loading the XAML; the code-behind keeps no state of its own.
        /// </summary>
        public ImportAseDialog()
        {
            // Generated method that builds the declared controls and connects their event
            // handlers, so it must run before anything else touches them.
            InitializeComponent();
        }

        /// <summary>
        /// Close button handler; it shuts the window directly, without checking or collecting any
        /// field values first.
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
