namespace Garvelix.UI.View.Dialogs.Direct
{
	using Garvelix.UI.View.Dialogs;

	/// <summary>
	/// Interaction logic for DirectObjectMovementDialog.xaml
	/// </summary>
	public partial class DirectObjectMovementDialog : BaseDirectDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="DirectObjectMovementDialog"/> class.
		/// </summary>
		public DirectObjectMovementDialog()
		{
			// Loads the dialog layout declared in XAML, and the behaviour comes from
			// BaseDirectDialog.
			this.InitializeComponent();
		}
		#endregion
	}
}
