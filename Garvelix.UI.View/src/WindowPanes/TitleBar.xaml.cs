/*
 * A window title bar built from template parts: optional system icon, restore, minimise, maximise,
 * pin, unpin and close buttons. OnApplyTemplate looks these parts up by name and wires their
 * clicks to change the host window's state, toggle pinning, or close it. Closing first raises a
 * cancellable CloseButtonClick. Mouse handlers drag the window on a single left press and toggle
 * maximised on a left double click. A right click or a press on the icon opens the native system
 * menu through Win32 calls, posting the chosen command back to the window. The part fields are
 * shared by the hook, unhook and double-click code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

using Garvelix.UI.Library;

namespace Garvelix.UI.View.WindowPanes
{
    /// <summary>
    /// Interaction logic for TitleBar.xaml
    /// </summary>
    public partial class TitleBar : UserControl
    {
        /// <summary>
        /// These fields hold the current template's parts. Any of them can be null when the
        /// template does not define that part.
        /// </summary>
        private FrameworkElement m_SystemIcon;
        private System.Windows.Controls.Button m_RestoreButton;
        private System.Windows.Controls.Button m_MinimiseButton;
        private System.Windows.Controls.Button m_MaximiseButton;
        private System.Windows.Controls.Button m_PinnedButton;
        private System.Windows.Controls.Button m_UnpinnedButton;
        private System.Windows.Controls.Button m_CloseButton;

        public TitleBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true. When false, a left press no longer starts a window drag, but
        /// double-click maximise and the system menu still work.
        /// </summary>
        public static readonly DependencyProperty IsDraggableProperty
            = DependencyProperty.Register("IsDraggable",
                                          typeof(bool),
                                          typeof(TitleBar),
                                          new PropertyMetadata(true));

        public static readonly DependencyProperty TitleProperty
            = DependencyProperty.Register("Title",
                                          typeof(object),
                                          typeof(TitleBar),
                                          new UIPropertyMetadata(null));

        public static readonly DependencyProperty IconProperty
            = DependencyProperty.Register("Icon",
                                          typeof(ImageSource),
                                          typeof(TitleBar),
                                          new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so the system menu stays hidden until this is set, both for right
        /// clicks and for clicks on the system icon.
        /// </summary>
        public static readonly DependencyProperty HasSystemMenuProperty
            = DependencyProperty.Register("HasSystemMenu",
                                          typeof(bool),
                                          typeof(TitleBar),
                                          new UIPropertyMetadata(false));

        static TitleBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleBar), new FrameworkPropertyMetadata(typeof(TitleBar)));
        }

        /// <summary>
        /// IsDraggable
        /// </summary>
        public bool IsDraggable
        {
            get { return (bool)GetValue(IsDraggableProperty); }
            set { SetValue(IsDraggableProperty, value); }
        }

        /// <summary>
        /// Title
        /// </summary>
        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// HasSystemMenu
        /// </summary>
        public bool HasSystemMenu
        {
            get { return (bool)GetValue(HasSystemMenuProperty); }
            set { SetValue(HasSystemMenuProperty, value); }
        }

		#region CloseButtonClick Event
		/// <summary>
		/// Starting with an empty delegate means the event can be invoked without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event EventHandler<CancelEventArgs> CloseButtonClick = delegate { };
		#endregion

    	/// <summary>
    	/// A template can be applied more than once, so the old parts' handlers are removed before
    	/// the fields are overwritten. Otherwise the old buttons would still drive the window.
    	/// </summary>
    	public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhook button click events
            UnhookButtons();

            // Retreive button references
            m_SystemIcon = GetTemplateChild("PART_SystemIcon") as FrameworkElement;
            // Each lookup uses a cast that yields null if the part is missing or has another type,
            // and HookButtons skips null parts.
            m_RestoreButton = GetTemplateChild("PART_Restore") as System.Windows.Controls.Button;
            m_MinimiseButton = GetTemplateChild("PART_Minimise") as System.Windows.Controls.Button;
            m_MaximiseButton = GetTemplateChild("PART_Maximise") as System.Windows.Controls.Button;
            // Both the pinned and unpinned parts are wired to the same toggle handler, so
            // whichever one is visible flips the state.
            m_PinnedButton = GetTemplateChild("PART_Pinned") as System.Windows.Controls.Button;
            m_UnpinnedButton = GetTemplateChild("PART_Unpinned") as System.Windows.Controls.Button;
            m_CloseButton = GetTemplateChild("PART_Close") as System.Windows.Controls.Button;

            // Hook button click events
            HookButtons();

        }

        private void UnhookButtons()
        {
            if (m_SystemIcon != null)
            {
                m_SystemIcon.MouseDown -= SystemIcon_MouseDown;
            }
            if (m_RestoreButton != null)
            {
                m_RestoreButton.Click -= RestoreButton_Click;
            }
            if (m_MinimiseButton != null)
            {
                m_MinimiseButton.Click -= MinimiseButton_Click;
            }
            if (m_MaximiseButton != null)
            {
                m_MaximiseButton.Click -= MaximiseButton_Click;
            }
            if (m_PinnedButton != null)
            {
                m_PinnedButton.Click -= PinButton_Click;
            }
            if (m_UnpinnedButton != null)
            {
                m_UnpinnedButton.Click -= PinButton_Click;
            }
            if (m_CloseButton != null)
            {
            	m_CloseButton.Click -= CloseButton_Click;
            }
        }

        private void HookButtons()
        {
            if (m_SystemIcon != null)
            {
                m_SystemIcon.MouseDown += SystemIcon_MouseDown;
            }
            if (m_RestoreButton != null)
            {
                m_RestoreButton.Click += RestoreButton_Click;
            }
            if (m_MinimiseButton != null)
            {
                m_MinimiseButton.Click += MinimiseButton_Click;
            }
            if (m_MaximiseButton != null)
            {
                m_MaximiseButton.Click += MaximiseButton_Click;
            }
            if (m_PinnedButton != null)
            {
                m_PinnedButton.Click += PinButton_Click;
            }
            if (m_UnpinnedButton != null)
            {
                m_UnpinnedButton.Click += PinButton_Click;
            }
            if (m_CloseButton != null)
            {
                m_CloseButton.Click += CloseButton_Click;
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, which is why the pressed state is
            // checked. ClickCount 1 leaves the second press of a double click to the double-click
            // handler.
            if (IsDraggable && e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed && e.ClickCount == 1)
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    ResizeMode previousResizeMode = window.ResizeMode;
                    // Only ChildWindow hosts get NoResize while dragging, which stops a maximise
                    // from being triggered by the drag. Other windows keep their own resize mode.
                    if (window is ChildWindow)
                    {
                        // Prevent maximising while dragging a window
                        window.ResizeMode = ResizeMode.NoResize;
                    }

                    // The following method starts a native drag operation
                    window.DragMove();

                    // restore the original resiez mode after a drag operation
                    // Windows after XP is smart enough to revert a preview state when dragging over a maximised window
                    window.ResizeMode = previousResizeMode;
                }
            }

            // A single right press opens the system menu at the cursor. ShowSystemMenu returns at
            // once when HasSystemMenu is false.
            if (e.ChangedButton == MouseButton.Right && e.ClickCount == 1)
            {
                ShowSystemMenu();
            }
        }

        /// <summary>
        /// A left double click maximises a Normal window only when a visible maximise part exists,
        /// and restores a Maximized one only when the minimise part is visible. A minimised window
        /// is left alone through the default case.
        /// </summary>
        private void TitleBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Toggle between Maximised and Normal, left button only
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // Check the current window state
                    switch (window.WindowState)
                    {
                        default:
                            break;
                        case WindowState.Normal:
                            if (m_MaximiseButton != null && m_MaximiseButton.IsVisible)
                                window.WindowState = WindowState.Maximized;
                            break;
                        case WindowState.Maximized:
                            if (m_MinimiseButton != null && m_MinimiseButton.IsVisible)
                                window.WindowState = WindowState.Normal;
                            break;
                    }
                }
            }
        }

        private void SystemIcon_MouseDown(object sender, RoutedEventArgs e)
        {
            ShowSystemMenu();
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
                window.WindowState = WindowState.Normal;
        }

        private void MinimiseButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
                window.WindowState = WindowState.Minimized;
        }

        private void MaximiseButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
                window.WindowState = WindowState.Maximized;
        }

        private void PinButton_Click(object sender, RoutedEventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();

            if (args.Cancel)
                return;

            // The cast yields null for any host other than ChildWindow, so the pin buttons do
            // nothing there.
            Garvelix.UI.View.WindowPanes.ChildWindow window = Window.GetWindow(this) as ChildWindow;
            if (window != null)
            {
                window.IsPinned = !window.IsPinned;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Handlers receive this args object synchronously. A handler that sets Cancel keeps
            // the window open, unless a later handler clears it again.
            CancelEventArgs args = new CancelEventArgs();
			CloseButtonClick(this, args);

            if (args.Cancel)
                return;

            Window window = Window.GetWindow(this);
            if (window != null)
                window.Close();
        }

        /// <summary>
        /// Removing handlers on unload releases the buttons from this control's delegates. The
        /// fields are cleared so that a later template application starts with no stale parts to
        /// unhook.
        /// </summary>
        private void TitleBar_Unloaded(object sender, RoutedEventArgs e)
        {
            UnhookButtons();

            m_RestoreButton = null;
            m_MinimiseButton = null;
            m_MaximiseButton = null;
            m_PinnedButton = null;
            m_UnpinnedButton = null;
            m_CloseButton = null;
        }

        private void ShowSystemMenu()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // Mouse.GetPosition gives device-independent units relative to this control.
                // PointToScreen converts them to physical screen pixels, which the native menu
                // call expects.
                Point screenLocation = PointToScreen(Mouse.GetPosition(this));
                ShowSystemMenu(window, screenLocation);
            }
        }

        private void ShowSystemMenu(Window window, Point physicalScreenLocation)
        {
            // Don't show the system menu if there is no system menu
            if (!HasSystemMenu)
                return;

            if (window != null)
            {
                // Passing false to GetSystemMenu returns the window's current menu rather than
                // resetting it to the default copy.
                IntPtr hWnd = new WindowInteropHelper(window).Handle;
                IntPtr SystemMenu = Win32.GetSystemMenu(hWnd, false);

                // With the return-command flag, the call returns the chosen item's command id
                // instead of sending it, or zero when the menu is dismissed.
                IntPtr cmd = Win32.TrackPopupMenuEx(
                    SystemMenu,
                    /*TPM_LEFTALIGN | TPM_RETURNCMD*/0x0100 | 0x0000,
                    (int)physicalScreenLocation.X, (int)physicalScreenLocation.Y,
                    hWnd,
                    IntPtr.Zero);

                // The chosen id is posted as WM_SYSCOMMAND, so the window performs the move, size,
                // minimise, maximise or close action just as if the menu had been opened natively.
                if (cmd != IntPtr.Zero)
                    Win32.PostMessage(hWnd, (uint)Win32.WM.SYSCOMMAND, cmd, IntPtr.Zero);
            }
        }

    }

}
