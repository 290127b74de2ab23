/*
 * Abstract base for the application main window. It records the latest constructed instance and
 * tracks owned ChildWindow instances registered through AddChildWindow. On activation, focus,
 * mouse and visibility events of itself and its children, it re-runs two syncs: whether the hosted
 * UE3 view may take mouse-wheel input, and which visible modal child is the top modal, whose
 * ModalFade is bound to this window and forwarded to ApiManager. It also hooks window messages to
 * fit maximised windows to the monitor work area, and routes the close button and the system close
 * command to RequestExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using static Garvelix.UI.Library.Win32;

namespace Garvelix.UI.View.WindowPanes
{
    public abstract class MainWindow : BaseWindow
    {
        public MainWindow()
        {
            // Each construction replaces Instance, so the last window created is the one that
            // static callers, including HandleGetMinMaxInfo, see.
            Instance = this;

            this.SourceInitialized += MainWindow_SourceInitialized;
            this.Closing += MainWindow_Closing;
            this.StateChanged += MainWindow_StateChanged;

            this.Activated += MainWindow_Activated;
            this.Deactivated += MainWindow_Deactivated;
            this.GotFocus += MainWindow_GotFocus;
            this.LostFocus += MainWindow_LostFocus;
            this.MouseEnter += MainWindow_MouseEnter;
            this.MouseLeave += MainWindow_MouseLeave;
        }

        #region Properties

        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// The default margin is 16 on the left, right and bottom and 83 on top. A change calls
        /// SyncPin on every owned ChildWindow.
        /// </summary>
        public static readonly DependencyProperty PinMarginProperty = DependencyProperty.Register("PinMargin", typeof(Thickness), typeof(MainWindow), new PropertyMetadata(new Thickness(16.0, 83.0, 16.0, 16.0), PinMarginProperty_Changed));

        public Thickness PinMargin
        {
            get { return (Thickness)GetValue(PinMarginProperty); }
            set { SetValue(PinMarginProperty, value); }
        }

        private static void PinMarginProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            MainWindow mainWindow = obj as MainWindow;
            if (mainWindow != null)
            {
                foreach (ChildWindow childWindow in mainWindow.OwnedWindows.OfType<ChildWindow>())
                {
                    childWindow.SyncPin();
                }
            }
        }

        public static readonly DependencyProperty ModalDialogProperty = DependencyProperty.Register("ModalDialog", typeof(ChildWindow), typeof(MainWindow), new PropertyMetadata(null, ModalDialogProperty_Changed));

        public ChildWindow ModalDialog
        {
            get { return (ChildWindow)GetValue(ModalDialogProperty); }
            set { SetValue(ModalDialogProperty, value); }
        }

        /// <summary>
        /// Fades sent to ApiManager are percentages truncated to int, so a ModalFade of 0.357
        /// becomes 35. Binding this window's ModalFade to the new dialog's lets later fade changes
        /// on the dialog reach ModalFadeProperty_Changed; clearing the binding when no dialog
        /// remains stops that. ApiManager calls are skipped until ApiManager.IsInitialised.
        /// </summary>
        private static void ModalDialogProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            MainWindow mainWindow = obj as MainWindow;
            if (mainWindow != null)
            {
                ChildWindow modalDialog = mainWindow.ModalDialog;
                if (modalDialog == null)
                {
                    if (ApiManager.IsInitialised) ApiManager.SetModalFade(false, 0);
                    BindingOperations.ClearBinding(mainWindow, ModalFadeProperty);
                }
                else
                {
                    if (ApiManager.IsInitialised) ApiManager.SetModalFade(true, (int)(modalDialog.ModalFade * 100.0));
                    mainWindow.SetBinding(ModalFadeProperty, new Binding("ModalFade") { Source = modalDialog });
                }
            }
        }

        public static readonly DependencyProperty ModalFadeProperty = DependencyProperty.RegisterAttached("ModalFade", typeof(double), typeof(MainWindow), new PropertyMetadata(0.0, ModalFadeProperty_Changed));

        public double ModalFade
        {
            get { return (double)GetValue(ModalFadeProperty); }
            set { SetValue(ModalFadeProperty, value); }
        }

        /// <summary>
        /// Reads the fade from ModalDialog rather than from e.NewValue and resends it; with no
        /// dialog it turns the fade off.
        /// </summary>
        private static void ModalFadeProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            MainWindow mainWindow = obj as MainWindow;
            if (mainWindow != null)
            {
                ChildWindow modalDialog = mainWindow.ModalDialog;
                if (modalDialog == null)
                {
                    if (ApiManager.IsInitialised) ApiManager.SetModalFade(false, 0);
                }
                else
                {
                    if (ApiManager.IsInitialised) ApiManager.SetModalFade(true, (int)(modalDialog.ModalFade * 100.0));
                }
            }
        }


        /// <summary>
        /// Evaluated lazily from OwnedWindows on each enumeration, so it reflects ownership at that
        /// moment; owned windows of other types are skipped.
        /// </summary>
        public IEnumerable<ChildWindow> ChildWindows
        {
            get
            {
                foreach (object window in OwnedWindows)
                {
                    if (window is ChildWindow)
                    {
                        yield return (ChildWindow)window;
                    }
                }
            }
        }

        #endregion

        #region Methods

        public IEnumerable<T> GetChildWindows<T>() where T : ChildWindow
        {
            return ChildWindows.Where(w => w is T).Cast<T>();
        }

        /// <summary>
        /// Returns the first owned window of type T that passes findPredicate, or the first of type
        /// T when the predicate is null. With no match it returns a new T if ensureInstance is true
        /// and null otherwise; this method does not pass the new instance to AddChildWindow.
        /// </summary>
        public T GetChildWindow<T>(Predicate<T> findPredicate = null, bool ensureInstance = true) where T : ChildWindow, new()
        {
            T childWindow = (T)ChildWindows.FirstOrDefault(w => (w is T) && ((findPredicate == null) || findPredicate((T)w)));

            if (childWindow == null)
            {
                if (ensureInstance)
                {
                    childWindow = new T();
                }
            }

            return childWindow;
        }

        /// <summary>
        /// Setting Owner is what puts the window into OwnedWindows, and so into ChildWindows and
        /// the syncs. Handlers are attached on every call, so a window added twice gets each
        /// handler twice, while one RemoveChildWindow detaches only one set.
        /// </summary>
        public void AddChildWindow(ChildWindow window)
        {
            window.Owner = this;
            window.Activated += ChildWindow_Activated;
            window.Deactivated += ChildWindow_Deactivated;
            window.MouseEnter += ChildWindow_MouseEnter;
            window.MouseLeave+= ChildWindow_MouseLeave;
            window.IsVisibleChanged+= ChildWindow_IsVisibleChanged;
            window.Closing += ChildWindow_Closing;
            window.Closed += ChildWindow_Closed;
        }

        /// <summary>
        /// Called from ChildWindow_Closed; it clears Owner and detaches each handler that
        /// AddChildWindow attached.
        /// </summary>
        public void RemoveChildWindow(ChildWindow window)
        {
            window.Owner = null;
            window.Activated -= ChildWindow_Activated;
            window.Deactivated -= ChildWindow_Deactivated;
            window.MouseEnter -= ChildWindow_MouseEnter;
            window.MouseLeave -= ChildWindow_MouseLeave;
            window.IsVisibleChanged -= ChildWindow_IsVisibleChanged;
            window.Closing -= ChildWindow_Closing;
            window.Closed -= ChildWindow_Closed;
        }

        #endregion

        #region Other events

        /// <summary>
        /// Cancels the close and hands the decision to the RequestExit command, so the close button
        /// never closes this window directly.
        /// </summary>
        protected override void OnCloseButtonClick(CancelEventArgs e)
        {
            base.OnCloseButtonClick(e);
            e.Cancel = true;
            ViewModel.Commands.GlobalCommands.RequestExit.Execute(null);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// While the window is maximised, ResizeMode drops to CanMinimize so it cannot be resized.
        /// Any other state restores CanResize, overwriting whatever ResizeMode was set before.
        /// </summary>
        void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
                this.ResizeMode = ResizeMode.CanMinimize;
            else
                this.ResizeMode = ResizeMode.CanResize;
        }

        /// <summary>
        /// This and the other own-window handlers pass false, so the modal is only brought to front
        /// when the top modal changes.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_GotFocus(object sender, RoutedEventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_LostFocus(object sender, RoutedEventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        private void MainWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        #endregion

        #region Window Message Hooks

        /// <summary>
        /// A close command from the system menu, title bar or Alt+F4 restores a minimised window
        /// first, then runs RequestExit instead of closing. Both handled cases are still passed on
        /// to the base handler, with handled set to true.
        /// </summary>
        protected override IntPtr OnHandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            WM windowMessage = (WM)msg;

            switch (windowMessage)
            {
                case WM.GETMINMAXINFO:
                    HandleGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                case WM.SYSCOMMAND:
                    if ((SC)((int)wParam) == SC.CLOSE)
                    {
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        ViewModel.Commands.GlobalCommands.RequestExit.Execute(null);
                        handled = true;
                    }
                    break;
            }

            return base.OnHandleMessage(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Sets the maximised size and position from the work area of the nearest monitor, relative
        /// to that monitor's origin. For a 1920x1080 monitor at 0,0 with a 60-pixel taskbar on the
        /// left, the work area is 60,0 to 1920,1080, giving position 60,0 and size 1860x1080. The
        /// minimum track size comes from Instance, not from the window behind hwnd. If no monitor
        /// is found, the structure is written back unchanged.
        /// </summary>
        private static void HandleGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            IntPtr monitorContainingApplication = MonitorFromWindow(hwnd, MonitorOptions.MONITOR_DEFAULTTONEAREST);

            if (monitorContainingApplication != System.IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitorContainingApplication, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                mmi.ptMinTrackSize.X = (int)Instance.MinWidth;
                mmi.ptMinTrackSize.Y = (int)Instance.MinHeight;

                mmi.ptMaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                mmi.ptMaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                mmi.ptMaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.ptMaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);

                mmi = AdjustWorkingAreaForAutoHide(monitorContainingApplication, mmi);
            }


            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Acts only when the shell taskbar window is found on the same monitor and reports
        /// auto-hide. The maximised area then shrinks by one pixel along the taskbar's edge, and
        /// for the left and top edges the position also moves in by one.
        /// </summary>
        private static MINMAXINFO AdjustWorkingAreaForAutoHide(IntPtr monitorContainingApplication, MINMAXINFO mmi)
        {

            IntPtr hwnd = FindWindow("Shell_TrayWnd", null);

            if (hwnd != IntPtr.Zero)
            {

                IntPtr monitorWithTaskbarOnIt = MonitorFromWindow(hwnd, MonitorOptions.MONITOR_DEFAULTTONEAREST);

                if (monitorContainingApplication == monitorWithTaskbarOnIt)
                {
                    APPBARDATA msgData = new APPBARDATA();

                    msgData.cbSize = Marshal.SizeOf(msgData);
                    msgData.hWnd = hwnd;
                    // ABM_GETTASKBARPOS fills msgData.rc with the taskbar rectangle that GetEdge
                    // reads.
                    SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref msgData);

                    int uEdge = GetEdge(msgData.rc);
                    bool autoHide = Convert.ToBoolean(SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref msgData));

                    if (autoHide)
                    {
                        switch (uEdge)
                        {
                            case (int)ABEdge.ABE_LEFT:
                                mmi.ptMaxPosition.X += 1;
                                mmi.ptMaxTrackSize.X -= 1;
                                mmi.ptMaxSize.X -= 1;
                                break;
                            case (int)ABEdge.ABE_RIGHT:
                                mmi.ptMaxSize.X -= 1;
                                mmi.ptMaxTrackSize.X -= 1;
                                break;
                            case (int)ABEdge.ABE_TOP:
                                mmi.ptMaxPosition.Y += 1;
                                mmi.ptMaxTrackSize.Y -= 1;
                                mmi.ptMaxSize.Y -= 1;
                                break;
                            case (int)ABEdge.ABE_BOTTOM:
                                mmi.ptMaxSize.Y -= 1;
                                mmi.ptMaxTrackSize.Y -= 1;
                                break;
                        }
                    }
                }
            }

            return mmi;
        }

        /// <summary>
        /// Infers the edge from the rectangle alone. On a 1920x1080 screen, a left bar 0,0,60,1080
        /// has Top equal to Left and is taller than wide, a top bar 0,0,1920,40 is wider than tall,
        /// a bottom bar 0,1040,1920,1080 has Top greater than Left, and a right bar
        /// 1860,0,1920,1080 falls to the last case.
        /// </summary>
        private static int GetEdge(RECT rc)
        {
            if (rc.Top == rc.Left && rc.Bottom > rc.Right)
                return (int)ABEdge.ABE_LEFT;
            else if (rc.Top == rc.Left && rc.Bottom < rc.Right)
                return (int)ABEdge.ABE_TOP;
            else if (rc.Top > rc.Left)
                return (int)ABEdge.ABE_BOTTOM;
            else
                return (int)ABEdge.ABE_RIGHT;
        }

        #endregion

        #region Sync methods

        /// <summary>
        /// The wheel is allowed only when the foreground window is this active window or one of its
        /// owned ChildWindows, and no owned ChildWindow is under the mouse. In every other case,
        /// including another application being in front, it is turned off. Nothing is done while
        /// UE3Host is null.
        /// </summary>
        public void SyncMouseWheelHandling()
        {
            if (UE3Host != null)
            {
                bool allowMouseWheel = false;

                IntPtr hwndForeground = Win32.GetForegroundWindow();
                bool ownerWindowIsActive = this.IsActive && this.GetHandle() == hwndForeground;
                bool childWindowIsActive = this.OwnedWindows.OfType<ChildWindow>().Any(w => w.GetHandle() == hwndForeground);

                if (ownerWindowIsActive || childWindowIsActive)
                {
                    bool childWindowIsHoveredOn = this.OwnedWindows.OfType<ChildWindow>().Any(w => w.IsMouseOver);
                    allowMouseWheel = !childWindowIsHoveredOn;
                }

                UE3Host.SetCanProcessMouseWheel(allowMouseWheel);
            }
        }

        /// <summary>
        /// The top modal is the last visible modal child in OwnedWindows order. Assigning
        /// ModalDialog runs ModalDialogProperty_Changed, which forwards the fade; IsTopModal is
        /// cleared on the old dialog before that and set on the new one after.
        /// </summary>
        private void SyncModal(bool forceActivate)
        {
            ChildWindow currentModal = ModalDialog;
            ChildWindow newModal = ChildWindows
                .LastOrDefault(d => (d.IsModal && d.Visibility == Visibility.Visible));
            if (currentModal != newModal)
            {
                if (currentModal != null)
                    currentModal.IsTopModal = false;

                ModalDialog = newModal;

                if (newModal != null)
                    newModal.IsTopModal = true;
            }
            if (newModal != null)
            {
                //there's no point in trying to mess with window order stuff if
                //the modal window is actually already in front.
                if (forceActivate || currentModal != newModal)
                {
                    BringWindowToFront(newModal);
                }
            }
        }

        /// <summary>
        /// Acts only on loaded windows: it shows a hidden one, restores a minimised one, activates
        /// it, then turns Topmost on and off to raise it in z-order without leaving it topmost. Any
        /// exception is swallowed, so a failure here does not reach the event handler that called
        /// it.
        /// </summary>
        private void BringWindowToFront(Window window)
        {
            try
            {
                if (window.IsLoaded)
                {
                    if (!window.IsVisible)
                    {
                        window.Show();
                    }
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }
                    window.Activate();
                    // flick the Topmost value to force it to the top.
                    window.Topmost = true;
                    window.Topmost = false;
                    window.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Focus goes to ModalDialog when there is one, else to this window; callers run it after
        /// SyncModal so that ModalDialog is already current.
        /// </summary>
        private void SyncFocus()
        {
            ChildWindow modalDialog = ModalDialog;
            if (modalDialog != null)
            {
                modalDialog.Focus();
            }
            else
            {
                this.Focus();
            }
        }

        #endregion

        #region Child window events

        /// <summary>
        /// Activating a child passes true, so the top modal is brought to front again even when it
        /// has not changed.
        /// </summary>
        void ChildWindow_Activated(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(true);
        }

        void ChildWindow_Deactivated(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        void ChildWindow_MouseEnter(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        void ChildWindow_MouseLeave(object sender, EventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
        }

        void ChildWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SyncMouseWheelHandling();
            SyncModal(false);
            SyncFocus();
        }

        /// <summary>
        /// Runs while the closing window is still shown, so it can still be picked as the visible
        /// modal here; ChildWindow_Closed syncs again afterwards.
        /// </summary>
        void ChildWindow_Closing(object sender, CancelEventArgs e)
        {
            SyncModal(false);
            SyncFocus();
        }

        /// <summary>
        /// Unregisters the window first, so it is gone from OwnedWindows before the syncs pick a
        /// new top modal and focus target.
        /// </summary>
        void ChildWindow_Closed(object sender, EventArgs e)
        {
            ChildWindow childWindow = sender as ChildWindow;
            if (childWindow != null)
            {
                RemoveChildWindow(childWindow);
            }
            SyncMouseWheelHandling();
            SyncModal(false);
            SyncFocus();
        }

        #endregion
    }
}
