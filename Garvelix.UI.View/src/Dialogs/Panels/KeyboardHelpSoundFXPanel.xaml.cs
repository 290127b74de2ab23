/*
 * Code-behind that only loads this panel's XAML layout.
 */
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{
	public partial class KeyboardHelpSoundFXPanel : UserControl
	{
		public KeyboardHelpSoundFXPanel()
		{
			InitializeComponent();
		}
	}
}
