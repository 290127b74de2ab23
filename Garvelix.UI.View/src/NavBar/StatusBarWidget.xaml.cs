/*
 * Code-behind that only loads the widget's XAML-defined content.
 */
using System.Windows.Controls;

namespace Garvelix.UI.View.NavBar
{
    public partial class StatusBarWidget : UserControl
    {
        public StatusBarWidget()
        {
            InitializeComponent();
        }
    }
}
