using System.Windows;

using Garvelix.UI.Library;

namespace Garvelix.UI.View.Helpers
{
    public static class MouseUtilities
    {
        /// <summary>
        /// The cursor's screen position, read from Win32 so it is known even while no WPF mouse
        /// event is arriving.
        /// </summary>
        public static Point GetCursorPos()
        {
            Win32.POINT point;
            Win32.GetCursorPos(out point);
            return new Point(point.X, point.Y);
        }
    }
}
