namespace Garvelix.UI.View.Dialogs.Picker
{
	/// <summary>
	/// Interaction logic for ColourPickerDialog.xaml
	/// </summary>
	public partial class ColourPickerDialog : BaseDialog
	{
		/// <summary>
		/// The dialog has no code-behind logic beyond loading its XAML.
		/// </summary>
		public ColourPickerDialog()
		{
			InitializeComponent();
		}
	}
}
