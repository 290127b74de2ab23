/*
 * Code-behind for a panel that loads its XAML content and refreshes the ListPanel element's view
 * each time its data context changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{
    public partial class EditFavouritePanel : UserControl
    {
        public EditFavouritePanel()
        {
            InitializeComponent();
        }

        private void Panel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ListPanel.RefreshView();
        }
    }
}
