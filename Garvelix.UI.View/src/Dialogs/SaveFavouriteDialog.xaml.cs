namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for SaveFavouriteDialog.xaml
	/// </summary>
	public partial class SaveFavouriteDialog : BaseDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="SaveFavouriteDialog"/> class.
		/// </summary>
		public SaveFavouriteDialog()
		{
			// Loads the dialog layout declared in XAML.
			this.InitializeComponent();
		}
		#endregion
	}
}
