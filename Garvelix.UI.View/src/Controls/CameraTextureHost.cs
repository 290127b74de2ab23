/*
 * Embeds a native Win32 child window in WPF layout. BuildWindowCore creates a visible "static"
 * child of the given parent, sized from Width and Height. DestroyWindowCore destroys it, and
 * OnWindowPositionChanged moves and resizes it to follow the layout bounds.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Garvelix.UI.Library;

namespace Garvelix.UI.View.Controls
{
    public class CameraTextureHost : HwndHost
    {
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_DEFERERASE = 0x2000;
        private const uint SWP_ASYNCWINDOWPOS = 0x4000;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            var handle = Win32.CreateWindowEx(
                Win32.WindowStyleEx.None,
                "static",
                string.Empty,
                Win32.WindowStyle.Child | Win32.WindowStyle.Visible,
                0,
                0,
                (int)Width,
                (int)Height,
                hwndParent.Handle,
                new IntPtr(2),
                IntPtr.Zero,
                IntPtr.Zero);

            return new HandleRef(this, handle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Win32.DestroyWindow(hwnd.Handle);
        }

        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            // Handle stays zero until BuildWindowCore has returned a window, so layout passes that
            // arrive earlier are skipped.
            if (Handle != IntPtr.Zero)
            {
                // The flags keep the z-order and leave the window inactive. With the async flag,
                // the move is posted rather than waited on when the window belongs to another
                // thread.
                Win32.SetWindowPos(Handle, IntPtr.Zero, (int)rcBoundingBox.X, (int)rcBoundingBox.Y, (int)rcBoundingBox.Width, (int)rcBoundingBox.Height, SWP_NOZORDER | SWP_NOACTIVATE | SWP_DEFERERASE | SWP_ASYNCWINDOWPOS);
            }
        }
    }
}
