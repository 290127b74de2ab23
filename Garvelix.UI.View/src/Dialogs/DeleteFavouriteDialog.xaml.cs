/*
 * A BaseDialog subclass whose code only loads its XAML component in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.View.Dialogs
{
    public partial class DeleteFavouriteDialog : BaseDialog
    {
        public DeleteFavouriteDialog()
        {
            InitializeComponent();
        }
    }
}
