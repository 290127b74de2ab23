namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for MakeVideoDialog.xaml
	/// </summary>
	public partial class MakeVideoDialog : BaseDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="MakeVideoDialog"/> class.
		/// </summary>
		public MakeVideoDialog()
		{
			// Loads the dialog layout declared in XAML.
			this.InitializeComponent();
		}
		#endregion
	}
}
