/*
 * Code-behind for the all-cameras dialog; its constructor only builds the content declared in the
 * matching XAML through the generated InitializeComponent call.
 */
namespace Garvelix.UI.View.Dialogs
{
	using System.Windows;
	using System.Windows.Controls;

	using Garvelix.UI.View.Controls.Widgets;
	using Garvelix.UI.ViewModel.Actors;
    using Garvelix.UI.ViewModel.Dialogs;

    /// <summary>
    /// Interaction logic for AllCamerasDialog.xaml
    /// </summary>
    public partial class AllCamerasDialog
    {
        public AllCamerasDialog()
        {
            this.InitializeComponent();
        }
    }
}
