/*
 * Code-behind for a dialog that loads its XAML layout and closes itself when its close button is
 * clicked; it adds no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Interaction logic for EasterEggsDialog.xaml
    /// </summary>
    public partial class EasterEggsDialog : BaseDialog
    {

        public EasterEggsDialog()
        {
            this.InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
