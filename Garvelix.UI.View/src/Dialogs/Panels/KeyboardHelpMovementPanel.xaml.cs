namespace Garvelix.UI.View.Dialogs.Panels
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for KeyboardHelpMovementPanel.xaml
	/// </summary>
	public partial class KeyboardHelpMovementPanel : UserControl
	{
		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="KeyboardHelpMovementPanel"/> class.
		/// </summary>
		public KeyboardHelpMovementPanel()
		{
			// Loads the panel layout declared in XAML, and the panel has no logic of its own.
			this.InitializeComponent();
		}
		#endregion
	}
}
