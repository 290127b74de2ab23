#region Namespace Imports
/**********************************************************************************************************************/

// Garvelix
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Garvelix.UI.Library;
using Garvelix.Services.Api;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WM = Garvelix.UI.Library.Win32.WM;
using VirtualKeys = Garvelix.UI.Library.Win32.VirtualKeys;
using WindowStyle = Garvelix.UI.Library.Win32.WindowStyle;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Controls
{
    #region Class: UE3Host
    /**********************************************************************************************************************/
    public class UE3Host : HwndHost
    {
        #region Fields

        /// <summary>
        /// Child window id handed to CreateWindowEx for the placeholder window.
        /// </summary>
        private const int UE3HOSTID = 2;

        #endregion

        #region Methods

        /// <summary>
        /// Mouse wheel input is turned off at the engine rather than forwarded, because the render
        /// window is a child. Ignored until the API is initialised.
        /// </summary>
        public void SetCanProcessMouseWheel(bool isAllowed)
        {
            // The rendering window is a child of the current window and so any move/size actions on it will not be propagated to the viewport.
            // We can either manually thunk all the messages through, or by just disabling the MW processing by the renderwindow.

            if (ApiManager.IsInitialised)
                ApiManager.SetCanProcessMouseWheel(isAllowed);
        }

        /// <summary>
        /// Called for the parent window's messages. It always returns zero; only the handled flag
        /// decides whether WPF still sees the key.
        /// </summary>
        public IntPtr HandleParentWindowMessage(IntPtr hwnd, bool isModal, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // This is called when the parent window (the window which this control belongs to) receives a message.
            // This is the place where wnd proc thunking must occur

            switch ((WM)msg)
            {
                case WM.WM_KEYDOWN:
                case WM.WM_CHAR:
                case WM.WM_DEADCHAR:
                case WM.WM_SYSKEYDOWN:
                case WM.WM_SYSCHAR:
                case WM.WM_SYSDEADCHAR:
                    // If this is a key down or character event we need to forward it to the child rendering window.  Some keyboard events we want
                    // to route back to the parent, e.g. the tab key

                    bool routeToWPF, routeToUE3;
                    // Only the low 16 bits of wParam are read as the virtual key.
                    GetKeyRouting((VirtualKeys)(ushort)(int)wParam, isModal, out routeToWPF, out routeToUE3);
                    // Marking the message handled stops WPF from seeing it, so a key routed only
                    // to the engine never reaches focused controls.
                    handled = !routeToWPF;

                    if (routeToUE3)
                        Win32.SendMessage(GetRenderingWindow(), (uint)msg, wParam, lParam);
                    break;

                // Key-ups are sent to the engine even when the key-down was not, so the engine
                // never keeps a key stuck down.
                case WM.WM_KEYUP:
                case WM.WM_SYSKEYUP:
                    // Key up messages are always passed on to the child rendering window.  Note we do not handle the messages,
                    // so the parent window receives them as well.
                    Win32.SendMessage(GetRenderingWindow(), (uint)msg, wParam, lParam);
                    break;
            }

            return IntPtr.Zero;
        }

        public IntPtr HandleChildWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // This is called when the rendering window child of the host window receives a message.
            // This is the place where wnd proc thunking must occur

            switch ((WM)msg)
            {
                // Wheel input on the render window is forwarded to it and marked handled, so a WPF
                // control under it cannot take the scroll.
                case WM.WM_MOUSEWHEEL:
                    // The primary rationale for why we need to handle WM_MOUSEWHEEL is so that whatever WPF control does
                    // not process the scroll wheel messages.  If a DataGrid was populated with too many rows then it would
                    // be impossible to scroll the view to zoom in / out.

                    Win32.SendMessage(GetRenderingWindow(), (uint)msg, wParam, lParam);
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// A plain static child window sized to the control; the engine's render window is expected
        /// to sit beneath it as its first child.
        /// </summary>
        protected override HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            // Build the host window! In our case thats a static window that we use as a placeholder for us to resize, etc

            IntPtr hwndHost = Win32.CreateWindowEx(0, "static", "", (WindowStyle.WS_CHILD | WindowStyle.WS_VISIBLE),
                0, 0, (int)Width, (int)Height, hwndParent.Handle, new IntPtr(UE3HOSTID), IntPtr.Zero, IntPtr.Zero);

            return new HandleRef(this, hwndHost);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Win32.DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// Returns the first child of the host window; before the engine attaches one this is zero
        /// and SendMessage goes nowhere.
        /// </summary>
        IntPtr GetRenderingWindow()
        {
            return Win32.GetWindow(Handle, 5 /* GW_CHILD */);
        }

        // We do not use this as we need to intercept the messages rather than having them handled by the framework
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// WPF sizes are device-independent, so they are scaled to pixels first; 800x600 at a 1.25
        /// scale sends "setres 1000x750".
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (ApiManager.IsInitialised)
            {
                // We should set the render resolution to the rendering portion of the host window

                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                double scaleX = m.M11;
                double scaleY = m.M22;

                ApiManager.ConsoleCommand(string.Format("setres {0}x{1}", (int)(sizeInfo.NewSize.Width * scaleX), (int)(sizeInfo.NewSize.Height * scaleY)));
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins; a modal window keeps every key away
        /// from the engine, even Tab and Enter.
        /// </summary>
        private void GetKeyRouting(VirtualKeys key, bool isModal, out bool routeToWPF, out bool routeToUE3)
        {
            IInputElement ie = Keyboard.FocusedElement;

            routeToWPF = true;
            routeToUE3 = true;

            if (isModal)
            {
                // we have a modal control, give keyboard presses to the window and ignore the viewport
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if (key == VirtualKeys.VK_RETURN || key == VirtualKeys.VK_RMENU || key == VirtualKeys.VK_TAB)
            {
                // the enter and tab keys should go to both the framework and the viewport.  This allows dialogs to close / activate
                routeToWPF = true;
                routeToUE3 = true;
            }
            else if (ie is TextBox || ie is PasswordBox)
            {
                // none navigational keys, give keys to the window and ignore the viewport
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if ((ie is ListBox || ie is ListBoxItem || ie is MenuItem || ie is TreeView || ie is TreeViewItem) && (
                key == VirtualKeys.VK_LEFT || key == VirtualKeys.VK_UP || key == VirtualKeys.VK_RIGHT || key == VirtualKeys.VK_DOWN))
            {
                // menus have their own navigation which takes priority over the e3viewport
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if ((ie is ComboBox || ie is ComboBoxItem || ie is TabItem) && (
                key == VirtualKeys.VK_UP || key == VirtualKeys.VK_DOWN))
            {
                // up and down keys behave differently for items that support take the focus, as they show the dropdowns
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if (ie is TabItem && (
                key == VirtualKeys.VK_LEFT || key == VirtualKeys.VK_RIGHT))
            {
                // left and right keys behave differently for items that support take the focus, as they may navigate to a different tab item
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if ((ie is CheckBox || ie is ComboBox || ie is Expander || ie is Slider) && (
                key == VirtualKeys.VK_ADD || key == VirtualKeys.VK_SUBTRACT || key == VirtualKeys.VK_OEM_PLUS || key == VirtualKeys.VK_OEM_MINUS))
            {
                // the plus and minus keys behave differently on certain controls, we will give those keys to WPF for those controls
                routeToWPF = true;
                routeToUE3 = false;
            }
            else if ((ie is Button || ie is CheckBox || ie is ToggleButton) && key == VirtualKeys.VK_SPACE)
            {
                // the spacebar is handled differently on buttons and checkboxes so the event is routed to the windows controls instead
                routeToWPF = true;
                routeToUE3 = false;
            }
            else switch (key)
                {
                    // no where else to send them, the viewport needs these even if it doesnt have focus.
                    case VirtualKeys.VK_SPACE:
                    case VirtualKeys.VK_LEFT:
                    case VirtualKeys.VK_UP:
                    case VirtualKeys.VK_RIGHT:
                    case VirtualKeys.VK_DOWN:
                        routeToWPF = false;
                        routeToUE3 = true;
                        break;
                }
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
