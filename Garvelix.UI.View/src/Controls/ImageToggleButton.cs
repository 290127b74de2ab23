/*
 * A toggle button that carries a set of image sources and image sizing values as dependency
 * properties so that its default style can show a different picture for the normal, hover, pressed
 * and checked states. The class holds state only. No code here reads these values, so they take
 * effect only through the control template that the default style key points to.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace Garvelix.UI.View.Controls
{
    public class ImageToggleButton : ToggleButton
    {
        /// <summary>
        /// The default is NaN because WPF layout reads a NaN Width or Height as Auto. A template
        /// binding to this value leaves the image sized by its source until a number is set. The
        /// default must be a double: an int literal here would make registration throw.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty
            = DependencyProperty.Register("ImageWidth",
                                          typeof(double),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(Double.NaN));

        public static readonly DependencyProperty ImageHeightProperty
            = DependencyProperty.Register("ImageHeight",
                                          typeof(double),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(Double.NaN));

        /// <summary>
        /// A null default means no picture until one is set. The hover, pressed and checked images
        /// below also start null, so a template has to decide what to show when one of them is
        /// missing.
        /// </summary>
        public static readonly DependencyProperty ImageProperty
            = DependencyProperty.Register("Image",
                                          typeof(ImageSource),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty MouseOverImageProperty
            = DependencyProperty.Register("MouseOverImage",
                                          typeof(ImageSource),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty PressedImageProperty
            = DependencyProperty.Register("PressedImage",
                                          typeof(ImageSource),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedImageProperty
            = DependencyProperty.Register("CheckedImage",
                                          typeof(ImageSource),
                                          typeof(ImageToggleButton),
                                          new PropertyMetadata(null));

        /// <summary>
        /// Registered with UIPropertyMetadata and defaulting to Visible, so a focus cue is shown
        /// unless a style or caller sets Collapsed or Hidden.
        /// </summary>
        public static readonly DependencyProperty FocusVisibilityProperty
            = DependencyProperty.Register("FocusVisibility",
                                          typeof(Visibility),
                                          typeof(ImageToggleButton),
                                          new UIPropertyMetadata(Visibility.Visible));


        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed by ImageToggleButton
        /// instead of inheriting ToggleButton's. Without it the control renders as a plain toggle
        /// button and every image property here is ignored.
        /// </summary>
        static ImageToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageToggleButton), new FrameworkPropertyMetadata(typeof(ImageToggleButton)));
        }

        /// <summary>
        /// ImageWidthProperty
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// ImageHeightProperty
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// ImageProperty
        /// </summary>
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
 
        /// <summary>
        /// MouseOverImageProperty
        /// </summary>
        public ImageSource MouseOverImage
        {
            get { return (ImageSource)GetValue(MouseOverImageProperty); }
            set { SetValue(MouseOverImageProperty, value); }
        }

        /// <summary>
        /// PressedImageProperty
        /// </summary>
        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        /// <summary>
        /// CheckedImageProperty
        /// </summary>
        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// FocusVisibilityProperty
        /// </summary>
        public Visibility FocusVisibility
        {
            get { return (Visibility)GetValue(FocusVisibilityProperty); }
            set { SetValue(FocusVisibilityProperty, value); }
        }

    }

}
