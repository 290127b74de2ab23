/*
 * Window code that shows an Error held as its DataContext. While it is visible, the main window is
 * put into the Error state, and it returns to None when the dialog is hidden. The developer button
 * reveals the developer details and hides itself.
 */
using System.Windows;
using Garvelix.UI.View.WindowPanes;
using Garvelix.UI.ViewModel.Dialogs;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for ErrorDialog.xaml
	/// </summary>
	public partial class ErrorDialog
	{
		public ErrorDialog()
		{
			InitializeComponent();
		}

		public Error Error
		{
			get { return DataContext as Error; }
			set { DataContext = value; }
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// MainWindow.Instance must be a GarvelixWindow; when it is null, the error state is
			// left unchanged.
			var window = (GarvelixWindow)MainWindow.Instance;
			if (window != null)
			{
				if ((bool)e.NewValue)
				{
					window.SetErrorState(GarvelixWindow.ErrorState.Error);
				}
				else
				{
					window.SetErrorState(GarvelixWindow.ErrorState.None);
				}
			}
		}

		private void DeveloperButton_Click(object sender, RoutedEventArgs e)
		{
			DeveloperInfo.Visibility = Visibility.Visible;
			DeveloperButton.Visibility = Visibility.Hidden;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
