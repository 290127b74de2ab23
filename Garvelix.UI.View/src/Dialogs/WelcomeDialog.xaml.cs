using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Represents the welcome dialog.
    /// </summary>
    public partial class WelcomeDialog : BaseDialog
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeDialog"/> class.
        /// </summary>
        public WelcomeDialog()
        {
            InitializeComponent();
        }

        #endregion // Constructors

        /// <summary>
        /// Closes the dialog directly, with no cancel step of its own.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
