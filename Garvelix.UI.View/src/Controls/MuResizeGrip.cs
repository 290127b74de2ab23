/*
 * A Thumb that resizes its host window by the drag distance. Each DragDelta adds the horizontal
 * and vertical change to the window's size and clamps the result to the window's positive, finite
 * Min and Max limits. Any axis that SizeToContent sizes automatically is skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
namespace Garvelix.UI.View.Controls
{
    public class MuResizeGrip : Thumb
    {
        public MuResizeGrip()
        {
            DragDelta += MuResizeGrip_DragDelta;
        }

        private void MuResizeGrip_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // GetWindow returns null when the grip is not inside a window, and in that case the
            // drag does nothing.
            var window = Window.GetWindow(this);

            if (window != null)
            {
                // Width is changed only when SizeToContent is Manual or Height.
                if (window.SizeToContent != SizeToContent.Width && window.SizeToContent != SizeToContent.WidthAndHeight)
                {
                    // Example: with Width 400, MinWidth 300 and an infinite MaxWidth, a drag of
                    // +25 gives 425, while a drag of -150 gives 250, which is raised to 300.
                    double width = window.Width + e.HorizontalChange;

                    if (!double.IsInfinity(window.MinWidth) &&
                        window.MinWidth > 0)
                    {
                        width = Math.Max(width, window.MinWidth);
                    }

                    if (!double.IsInfinity(window.MaxWidth) &&
                        window.MaxWidth > 0)
                    {
                        width = Math.Min(width, window.MaxWidth);
                    }

                    // The final floor keeps the width non-negative when no positive MinWidth
                    // applies.
                    window.Width = Math.Max(0, width);
                }

                if (window.SizeToContent != SizeToContent.Height && window.SizeToContent != SizeToContent.WidthAndHeight)
                {
                    double height = window.Height + e.VerticalChange;

                    if (!double.IsInfinity(window.MinHeight) &&
                        window.MinHeight > 0)
                    {
                        height = Math.Max(height, window.MinHeight);
                    }

                    if (!double.IsInfinity(window.MaxHeight) &&
                        window.MaxHeight > 0)
                    {
                        height = Math.Min(height, window.MaxHeight);
                    }

                    window.Height = Math.Max(0, height);
                }
            }
        }
    }
}
