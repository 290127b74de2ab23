using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for KeyboardHelpTimelinePanel.xaml
	/// </summary>
	public partial class KeyboardHelpTimelinePanel : UserControl
	{
		/// <summary>
		/// Loads the timeline keyboard-help layout from its XAML.
		/// </summary>
		public KeyboardHelpTimelinePanel()
		{
			this.InitializeComponent();
		}
	}
}
