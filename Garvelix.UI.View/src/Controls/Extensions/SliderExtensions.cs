/*
 * Attached behaviour that lets a Slider follow the mouse while the left button is held down. Each
 * mouse move with the button pressed is raised again as a synthetic left-button-down preview
 * event, so the slider jumps to the pointer as it would on a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Garvelix.UI.View.Controls.Extensions
{
    public class SliderExtensions : DependencyObject
    {
        public static readonly DependencyProperty MoveToPointOnDragProperty =
            DependencyProperty.RegisterAttached("MoveToPointOnDrag", typeof(bool), typeof(SliderExtensions),
            new PropertyMetadata
            {
                PropertyChangedCallback = (obj, changeEvent) =>
                {
                    // The cast throws if the property is attached to anything other than a Slider.
                    var slider = (Slider)obj;

                    // The MouseMove handler is subscribed only when the new value is true; a false
                    // value subscribes nothing.
                    if ((bool)changeEvent.NewValue) slider.MouseMove +=
                        (s, mouseEvent) =>
                        {
                            // Moves made with the left button released are ignored, so hovering
                            // does not move the thumb.
                            if (mouseEvent.LeftButton == MouseButtonState.Pressed)
                                slider.RaiseEvent(new MouseButtonEventArgs(mouseEvent.MouseDevice, mouseEvent.Timestamp, MouseButton.Left)
                                {
                                    RoutedEvent = UIElement.PreviewMouseLeftButtonDownEvent,
                                    Source = mouseEvent.Source
                                });
                        };
                }
            });
        
        public static bool GetMoveToPointOnDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(MoveToPointOnDragProperty);
        }

        public static void SetMoveToPointOnDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(MoveToPointOnDragProperty, value);
        }
    }
}
