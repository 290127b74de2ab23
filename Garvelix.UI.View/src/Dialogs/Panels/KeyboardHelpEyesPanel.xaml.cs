/*
 * User control whose code-behind only loads its XAML content.
 */
using System.Windows.Controls;
namespace Garvelix.UI.View.Dialogs.Panels
{
    public partial class KeyboardHelpEyesPanel : UserControl
    {
        public KeyboardHelpEyesPanel()
        {
            this.InitializeComponent();
        }
    }
}
