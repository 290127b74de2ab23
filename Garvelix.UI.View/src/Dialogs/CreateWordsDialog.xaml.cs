/*
 * Code-behind for the word creation dialog. It loads its XAML and closes the window when its close
 * button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.Library;
using Garvelix.UI.View;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.Services.File;
using Garvelix.Services.Api;

namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for CreateWordsDialog.xaml
	/// </summary>
	public partial class CreateWordsDialog : BaseDialog
	{
		public CreateWordsDialog()
		{
			this.InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// Closing is the handler's only effect. It sets no result and saves nothing.
			this.Close();
		}
	}
}
