/*
 * Code-behind that only loads the dialog's XAML-defined content on construction.
 */
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs
{
    public partial class LicenseActivationDialog : BaseDialog
    {
        public LicenseActivationDialog()
        {
            InitializeComponent();
        }
    }
}
