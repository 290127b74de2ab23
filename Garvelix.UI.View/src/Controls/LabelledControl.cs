using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// A control which extends the ContentControl to allow an icon and label to appear. This
    /// can be used in situations where applying a Header/ HeaderTemplate to ContentControl
    /// is not rendering fully or is failing.
    /// </summary>
    public class LabelledControl : ContentControl
    {
        #region Dependency Objects/Properties

        /// <summary>
        /// Default null, so the control shows no icon unless one is set.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(LabelledControl), new PropertyMetadata(null));

        /// <summary>
        /// The icon shown with the label.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// NaN is the default so the icon keeps its automatic width unless a width is set.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(LabelledControl), new PropertyMetadata(double.NaN));
        /// <summary>
        /// Width of the Icon.
        /// </summary>
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        /// <summary>
        /// NaN is the default so the icon keeps its automatic height unless a height is set.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(LabelledControl), new PropertyMetadata(double.NaN));
        /// <summary>
        /// Height of the Icon.
        /// </summary>
        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(LabelledControl), new PropertyMetadata(null));
        /// <summary>
        /// A string to specify the label of the control.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the label shows unless this is turned off.
        /// </summary>
        public static readonly DependencyProperty HasLabelProperty = DependencyProperty.Register("HasLabel", typeof(bool), typeof(LabelledControl), new PropertyMetadata(true));
        /// <summary>
        /// A boolean indicating whether or not the label should be shown.
        /// </summary>
        public bool HasLabel
        {
            get { return (bool)GetValue(HasLabelProperty); }
            set { SetValue(HasLabelProperty, value); }
        }

        /// <summary>
        /// Defaults to false, which puts the label inline.
        /// </summary>
        public static readonly DependencyProperty HasLongLabelProperty = DependencyProperty.Register("HasLongLabel", typeof(bool), typeof(LabelledControl), new PropertyMetadata(false));
        
        /// <summary>
        /// A boolean indicating whether the label can be placed inline or should be wrapped to a line above.
        /// </summary>
        public bool HasLongLabel
        {
            get { return (bool)GetValue(HasLongLabelProperty); }
            set { SetValue(HasLongLabelProperty, value); }
        }

        #endregion
    }
}
