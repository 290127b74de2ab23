/*
 * Code-behind for the navigation bar: loads its XAML and, after each render size change, looks up
 * the generated container for every item in Menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Garvelix.UI.View.NavBar
{
	public partial class NavBarWidget : UserControl
	{
		public NavBarWidget()
		{
			InitializeComponent();
		}
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			foreach (object item in Menu.Items)
			{
				// ContainerFromItem returns null for items whose containers have not been
				// generated.
				DependencyObject container = Menu.ItemContainerGenerator.ContainerFromItem(item);
			}
		}
	}
}
