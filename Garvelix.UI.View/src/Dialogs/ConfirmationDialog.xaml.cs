/*
 * Dialog whose Button_Click handler closes the window, so any button wired to it dismisses the
 * dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Properties;

namespace Garvelix.UI.View.Dialogs
{
	public partial class ConfirmationDialog : BaseDialog
	{
		public ConfirmationDialog()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
