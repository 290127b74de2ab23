/*
 * Code-behind for a camera cuts help panel; it only loads its XAML layout and adds no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for KeyboardHelpCameraCutsPanel.xaml
	/// </summary>
	public partial class KeyboardHelpCameraCutsPanel : UserControl
	{
		public KeyboardHelpCameraCutsPanel()
		{
			InitializeComponent();
		}
	}
}
