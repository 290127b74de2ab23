/*
 * A ViewBase that holds a label, an icon string and the item settings an ItemsControl and
 * WrapPanel use: source, container style, template, panel, and item width and height. Its default
 * style is found through a ComponentResourceKey.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
namespace Garvelix.UI.View.Controls
{
    public class View : ViewBase
    {
        /// <summary>
        /// Label and ItemsSource are new properties registered on View, both with null defaults.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(View), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(View), new PropertyMetadata(null));

        /// <summary>
        /// The item properties reuse the ItemsControl and WrapPanel registrations through AddOwner,
        /// so they share those property identities and default metadata. A template can therefore
        /// bind an ItemsControl or WrapPanel to them under the same names. ItemWidth and ItemHeight
        /// default to NaN, as they do on WrapPanel.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty =
            ItemsControl.ItemContainerStyleProperty.AddOwner(typeof(View));

        public static readonly DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(View));

        public static readonly DependencyProperty ItemsPanelProperty =
            ItemsControl.ItemsPanelProperty.AddOwner(typeof(View));

        public static readonly DependencyProperty ItemWidthProperty =
            WrapPanel.ItemWidthProperty.AddOwner(typeof(View));

        public static readonly DependencyProperty ItemHeightProperty =
            WrapPanel.ItemHeightProperty.AddOwner(typeof(View));

        /// <summary>
        /// Icon is a plain CLR property rather than a dependency property, so it cannot be a
        /// binding target and raises no change notification.
        /// </summary>
        public string Icon { get; set; }
        
        public string Label
        {
            get { return (string)this.GetValue(LabelProperty); }
            set { this.SetValue(LabelProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public Style ItemContainerStyle
        {
            get { return (Style)this.GetValue(ItemContainerStyleProperty); }
            set { this.SetValue(ItemContainerStyleProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)this.GetValue(ItemsPanelProperty); }
            set { this.SetValue(ItemsPanelProperty, value); }
        }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }


        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// The key uses the runtime type, so a subclass looks up its own "View" resource rather
        /// than this class's.
        /// </summary>
        protected override object DefaultStyleKey
        {
            get
            {
                return new ComponentResourceKey(this.GetType(), "View");
            }
        }
    }
}
