/*
 * Slider whose value jumps to the clicked point and follows the pointer while the button is held,
 * as long as IsEditable is true. Pressing captures the mouse to the slider, moves while captured
 * set the value from the pointer's x position, and releasing drops the capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Garvelix.UI.View.Controls
{
	public class TimeSlider : Slider
	{
		public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
			"IsEditable", typeof(bool), typeof(TimeSlider), new PropertyMetadata(true));

		static TimeSlider()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSlider),
				new FrameworkPropertyMetadata(typeof(TimeSlider)));
		}

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {            
            base.OnMouseDown(e);

            if (IsEditable)
            {
                // Capture keeps move events arriving after the pointer leaves the slider, so
                // dragging past either end clamps instead of stopping.
                e.MouseDevice.Capture(this);
                SetMouseValue(e.GetPosition(this));
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Capture is released on every button-up, whether or not this slider took it.
            e.MouseDevice.Capture(null);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (Equals(e.MouseDevice.Captured, this))
            {
                SetMouseValue(e.GetPosition(this));
            }
        }

        private void SetMouseValue(Point position)
        {
            if (IsEditable)
            {
                // Maps the x position linearly from 0 to Maximum: ActualWidth 200, x 50 and
                // Maximum 10 give 2.5; positions left of the edge or past the width are clamped to
                // Minimum or Maximum.
                double newValue = position.X / ActualWidth * Maximum;

                if (newValue > Maximum) { newValue = Maximum; }
                if (newValue < Minimum) { newValue = Minimum; }

                SetValue(RangeBase.ValueProperty, newValue);
            }
        }
	}
}
