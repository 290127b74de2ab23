namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for SoundRecorderDialog.xaml
	/// </summary>
	public partial class SoundRecorderDialog : BaseDialog
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="SoundRecorderDialog"/> class.
		/// </summary>
		public SoundRecorderDialog()
		{
			// Loads the dialog layout declared in XAML.
			this.InitializeComponent();
		}
		#endregion
	}
}
