/*
 * Extends the WPF TabControl with AreTabsVisible and AreTabsEnabled dependency properties, both
 * defaulting to true. Changing AreTabsVisible invalidates the control's arrangement so layout runs
 * again. AreTabsEnabled has no change handler and only stores its value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
	public class TabControl : System.Windows.Controls.TabControl
	{
		public static readonly DependencyProperty AreTabsVisibleProperty =
			DependencyProperty.Register("AreTabsVisible", typeof(bool), typeof(TabControl),
			                            new PropertyMetadata(true, AreTabsVisibleProperty_Changed));

		public bool AreTabsVisible
		{
			get { return (bool)GetValue(AreTabsVisibleProperty); }
			set { SetValue(AreTabsVisibleProperty, value); }
		}

		public static readonly DependencyProperty AreTabsEnabledProperty =
			DependencyProperty.Register("AreTabsEnabled", typeof(bool), typeof(TabControl),
			                            new PropertyMetadata(true));

		public bool AreTabsEnabled
		{
			get { return (bool)GetValue(AreTabsEnabledProperty); }
			set { SetValue(AreTabsEnabledProperty, value); }
		}

		private static void AreTabsVisibleProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var control = (TabControl) obj;

			control.InvalidateArrange();
		}
	}
}
