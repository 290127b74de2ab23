/*
 * An attached bool property that, once set to true on a Slider or ScrollBar, moves that control's
 * value with the mouse wheel and marks the event handled. Turning it false removes the handler.
 * Other element types are ignored. Each wheel notch of 120 delta units moves a slider up by
 * SmallChange and a scroll bar down by LargeChange, and the result is clamped to the control's
 * Minimum–Maximum range.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Garvelix.UI.View.Helpers
{
    public static class MouseWheelHelper
    {
        public static readonly DependencyProperty HandleMouseWheelProperty =
            DependencyProperty.RegisterAttached("HandleMouseWheel", typeof(bool), typeof(MouseWheelHelper), new PropertyMetadata(false, HandleMouseWheel_Changed));

        public static void SetHandleMouseWheel(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleMouseWheelProperty, value);
        }

        public static bool GetHandleMouseWheel(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandleMouseWheelProperty);
        }

        /// <summary>
        /// The callback fires only when the value actually changes, so repeated true settings never
        /// subscribe the same handler twice.
        /// </summary>
        private static void HandleMouseWheel_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                ScrollBar scrollBar = element as ScrollBar;
                Slider slider = element as Slider;

                if ((bool)e.NewValue)
                {
                    if (scrollBar != null)
                        scrollBar.PreviewMouseWheel += Scrollbar_PreviewMouseWheel;
                    else if (slider != null)
                        slider.PreviewMouseWheel += Slider_PreviewMouseWheel;
                }
                else
                {
                    if (scrollBar != null)
                        scrollBar.PreviewMouseWheel -= Scrollbar_PreviewMouseWheel;
                    else if (slider != null)
                        slider.PreviewMouseWheel -= Slider_PreviewMouseWheel;
                }
            }
        }

        static void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var s = sender as Slider;
            if (s != null)
            {
                // Delta is 120 per notch, so with SmallChange 1 a 240 delta gives +2 and a −120
                // delta gives −1. The float division keeps partial notches from high-resolution
                // wheels.
                double value = s.Value + ((e.Delta / 120f) * s.SmallChange);
                // Example: Value 9.5, Maximum 10 and a +2 step give 11.5, which is clamped to 10.
                value = System.Math.Max(s.Minimum, System.Math.Min(value, s.Maximum));
                s.Value = value;
                // Marking the preview event handled stops the bubbling MouseWheel from reaching
                // normal handlers, so an enclosing ScrollViewer does not scroll as well.
                e.Handled = true;
            }
        }

        static void Scrollbar_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var s = sender as ScrollBar;
            if (s != null)
            {
                // The step is subtracted, so wheeling up (positive delta) lowers the value toward
                // the top. With LargeChange 10, one notch up moves 50 to 40.
                double value = s.Value - ((e.Delta / 120f) * s.LargeChange);
                value = System.Math.Max(s.Minimum, System.Math.Min(value, s.Maximum));
                s.Value = value;
                e.Handled = true;
            }
        }
    }
}
