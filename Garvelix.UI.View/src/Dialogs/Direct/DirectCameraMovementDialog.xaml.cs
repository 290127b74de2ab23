/*
 * Code-behind whose only work is building the dialog's markup-defined content through
 * InitializeComponent.
 */
using Garvelix.UI.ViewModel.Actors;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Direct
{
    public partial class DirectCameraMovementDialog : BaseDirectDialog
	{
        public DirectCameraMovementDialog()
        {
            this.InitializeComponent();
        }
	}
}
