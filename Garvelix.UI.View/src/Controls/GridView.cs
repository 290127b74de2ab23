/*
 * Extends the WPF GridView with a Label, an Icon string and a bindable ItemsSource. It resolves
 * its own style and item-container style through component resource keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
	public class GridView : System.Windows.Controls.GridView
	{
		#region Dependency properties
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridView), new PropertyMetadata(null));
		#endregion

		#region Properties
		public string Icon { get; set; }

		public string Label
		{
			get
			{
				return (string)GetValue(LabelProperty);
			}

			set
			{
				SetValue(LabelProperty, value);
			}
		}

		public IEnumerable ItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}

		protected override object DefaultStyleKey
		{
			get
			{
				// Keyed on the runtime type, so a subclass needs its own resources named
				// "GridView" and "GridViewItem" rather than inheriting these.
				return new ComponentResourceKey(GetType(), "GridView");
			}
		}

		protected override object ItemContainerDefaultStyleKey
		{
			get
			{
				return new ComponentResourceKey(GetType(), "GridViewItem");
			}
		}
		#endregion
	}
}
