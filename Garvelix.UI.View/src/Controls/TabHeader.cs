/*
 * A ContentControl with no behaviour of its own that only declares four dependency properties: an
 * image source, the image's width and height, and a text label. How these appear depends on
 * however the control is styled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Controls
{
    public class TabHeader : ContentControl
    {
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so no image is shown until a source is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(TabHeader),
                new PropertyMetadata(null));

        /// <summary>
        /// NaN by default, so an image with no size set takes its own size.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(TabHeader),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Like the width, NaN here means no explicit height is set.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(TabHeader),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Defaults to string.Empty, so reading Label before it is set gives an empty string rather
        /// than null.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(TabHeader),
                new PropertyMetadata(string.Empty));
    }
}
