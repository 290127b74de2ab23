namespace Garvelix.UI.View.Dialogs
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for ImportFbxDialog.xaml
	/// </summary>
	public partial class ImportFbxDialog : BaseDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="ImportFbxDialog"/> class.
		/// </summary>
		public ImportFbxDialog()
		{
			// Loads the dialog layout, including the close button that this class handles.
			this.InitializeComponent();
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Handles the Click event of the CloseButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// Closing here sets no dialog result of its own.
			this.Close();
		}
		#endregion
	}
}
