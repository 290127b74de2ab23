namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for KeyboardHelpGeneralPanel.xaml
	/// </summary>
	public partial class KeyboardHelpGeneralPanel
	{
		/// <summary>
		/// Loads the panel content defined in the markup.
		/// </summary>
		public KeyboardHelpGeneralPanel()
		{
			this.InitializeComponent();
		}
	}
}
