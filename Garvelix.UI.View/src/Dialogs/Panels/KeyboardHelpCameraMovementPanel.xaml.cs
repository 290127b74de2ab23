/*
 * Code-behind for a camera movement help panel; it only loads its XAML layout and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for KeyboardHelpCameraMovementPanel.xaml
	/// </summary>
	public partial class KeyboardHelpCameraMovementPanel : UserControl
	{
		public KeyboardHelpCameraMovementPanel()
		{
			InitializeComponent();
		}
	}
}
