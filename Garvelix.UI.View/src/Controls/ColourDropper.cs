/*
 * Works as a screen colour picker. Pressing the left or right button captures the mouse and forces
 * a dropper cursor. While the mouse is captured, moving outside the host window samples the screen
 * pixel under the cursor into Colour. Releasing both buttons ends capture and restores the cursor.
 */
using System.Windows;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Resources;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Controls
{
    public class ColourDropper : MuControl
    {
        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register("Colour", typeof(Colour), typeof(ColourDropper), new PropertyMetadata(new Colour()));

        public ColourDropper()
        {
        }

        public Colour Colour
        {
            get { return (Colour)GetValue(ColourProperty); }
            set { SetValue(ColourProperty, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
            {
                if (CaptureMouse() == true)
                {
                    Cursor = ResourceManager.LoadCursor("Resources/Cursors/Dropper.cur");
                    ForceCursor = true;
                }
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Capture ends only once neither left nor right is still held, so letting go of one of
            // two pressed buttons keeps the picking going.
            if (IsMouseCaptured == true && e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                ReleaseMouseCapture();
                Cursor = null;
                ForceCursor = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured == true)
            {
                Window window = Window.GetWindow(this);
                Point position = e.GetPosition(window);

                // Positions inside the window's bounds are ignored; sampling starts only once the
                // drag leaves the window.
                if (position.X < 0.0 || position.X > window.ActualWidth || position.Y < 0.0 || position.Y > window.ActualHeight)
                {
                    Win32.POINT point;
                    Win32.GetCursorPos(out point);

                    Colour pixel = GetScreenPixel(point.X, point.Y);

                    // An existing Colour has its Rgb overwritten in place. A new object is
                    // assigned only when none is set.
                    if (Colour != null) Colour.Rgb = pixel.Rgb;
                    else Colour = pixel;
                }
            }
        }

        private Colour GetScreenPixel(int x, int y)
        {
            // A zero window handle gives the whole screen's device context, which matches the
            // screen coordinates from GetCursorPos.
            var hdc = Win32.GetWindowDC(System.IntPtr.Zero);
            var color = Win32.GetPixel(hdc, x, y);
            Win32.ReleaseDC(System.IntPtr.Zero, hdc);

            // GDI pixels are 0x00BBGGRR, and the byte at bit 16 swaps places with the byte at bit
            // 0 while alpha is forced to full. For example, 0x00332211 becomes 0xFF112233.
            var r = (uint)((byte)(color >> 16));
            var g = (uint)((byte)(color >> 8));
            var b = (uint)((byte)(color));

            var argb = 0xff000000 | b << 16 | g << 8 | r;

            return new Colour(argb);
        }
    }
}
