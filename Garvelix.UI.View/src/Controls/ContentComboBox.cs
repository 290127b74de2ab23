/*
 * Extends ComboBox with Content and ContentTemplate dependency properties, so a template can show
 * custom content in place of the usual selection box. The static constructor points the default
 * style key at this type, and WPF then looks for a theme style keyed by ContentComboBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// ComboBox that allow the control content and style to be overridden
    /// </summary>
    public class ContentComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to null. The metadata has no callbacks, so setting it only stores the value for
        /// the template to bind.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content",
            typeof(object), typeof(ContentComboBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate",
            typeof(DataTemplate), typeof(ContentComboBox), new UIPropertyMetadata(null));

        static ContentComboBox()
        {
            // Without this override the control would use the plain ComboBox style. With it, a
            // style keyed by typeof(ContentComboBox) must exist among the theme resources to give
            // the control its template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentComboBox),
                     new FrameworkPropertyMetadata(typeof(ContentComboBox)));
        }

        //---------------------------------------------------------------------
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        //---------------------------------------------------------------------
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
        //---------------------------------------------------------------------
    }
}
