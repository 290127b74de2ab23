/*
 * Code-behind for a dialog window that builds its XAML content and closes itself when its click
 * handler runs.
 */
namespace Garvelix.UI.View.Dialogs
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for NagScreenDialog.xaml
	/// </summary>
	public partial class NagScreenDialog
	{
		public NagScreenDialog()
		{
			this.InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
