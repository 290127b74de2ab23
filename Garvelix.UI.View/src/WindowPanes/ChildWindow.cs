/*
 * Keeps child windows of the main window placed relative to it and sized by a rule for each axis.
 * Each window registers with MainWindow.Instance when constructed. A pinned window stores its
 * position as PinnedX and PinnedY ratios from 0 to 1 inside the main window's pinnable bounds.
 * SyncPin turns those ratios into Left and Top whenever either window moves or resizes, and
 * RecalculatePin turns the current position back into ratios after a user drag or resize.
 * SyncResize maps HorizontalResize and VerticalResize onto SizeToContent, and during a resize
 * OnHandleMessage holds any Fixed axis at the size that StartResize captured. Window_Closed
 * removes every subscription the constructor made.
 */
using Garvelix.UI.Library.Extensions;
using static Garvelix.UI.Library.Win32;
using Garvelix.UI.View.Controls;
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.View;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace Garvelix.UI.View.WindowPanes
{
    public class ChildWindow : BaseWindow
    {
        /// <summary>
        /// Sizing rule for one axis. Fixed holds the size during a resize, Sizable leaves the size
        /// to the user, Auto sizes to content, and AutoSizable sizes to content until the first
        /// grip drag turns it into Sizable.
        /// </summary>
        public enum ResizeModes
        {
            Fixed,
            Sizable,
            Auto,
            AutoSizable
        }

        /// <summary>
        /// Create static members of the window
        /// </summary>
        static ChildWindow()
        {
            // The three modal values are registered as attached properties, so they can also be
            // set on elements that are not ChildWindows.
            IsModalProperty = DependencyProperty.RegisterAttached("IsModal", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));
            IsTopModalProperty = DependencyProperty.RegisterAttached("IsTopModal", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));
            ModalFadeProperty = DependencyProperty.RegisterAttached("ModalFade", typeof(double), typeof(ChildWindow), new PropertyMetadata(0.0));

            HasHelpProperty = DependencyProperty.Register("HasHelp", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));
            IsClosableProperty = DependencyProperty.Register("IsClosable", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true));

            // IsPinned defaults to true and both ratios default to 0.5, so a new window starts
            // centred in the pinnable bounds.
            IsPinnableProperty = DependencyProperty.Register("IsPinnable", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true, IsPinnableProperty_Changed));
            IsPinnedProperty = DependencyProperty.Register("IsPinned", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true, IsPinnedProperty_Changed));
            // The coerce callbacks run before the changed callbacks, so SyncPin only ever sees
            // ratios that have passed the Clamp extension with bounds 0 and 1.
            PinnedXProperty = DependencyProperty.Register("PinnedX", typeof(double), typeof(ChildWindow), new PropertyMetadata(0.5, PinnedXProperty_Changed, PinnedXProperty_CoerceValue));
            PinnedYProperty = DependencyProperty.Register("PinnedY", typeof(double), typeof(ChildWindow), new PropertyMetadata(0.5, PinnedYProperty_Changed, PinnedYProperty_CoerceValue));

            // Both axes default to Auto, which SyncResize turns into SizeToContent.WidthAndHeight.
            HorizontalResizeProperty = DependencyProperty.Register("HorizontalResize", typeof(ResizeModes), typeof(ChildWindow), new PropertyMetadata(ResizeModes.Auto, HorizontalResizeProperty_Changed));
            VerticalResizeProperty = DependencyProperty.Register("VerticalResize", typeof(ResizeModes), typeof(ChildWindow), new PropertyMetadata(ResizeModes.Auto, VerticalResizeProperty_Changed));

            // Points the default style key at this type, so the theme style for ChildWindow
            // supplies the template, including the PART_ResizeGrip part that OnApplyTemplate looks
            // for.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ChildWindow), new FrameworkPropertyMetadata(typeof(ChildWindow)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChildWindow()
        {
            // In the designer there is no MainWindow.Instance to register with or subscribe to, so
            // all setup is skipped there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                MainWindow.Instance.AddChildWindow(this);

                // Set ResizeMode to NoResize to "activate" Windows styles
                ResizeMode = ResizeMode.NoResize;

                // Add event handlers
                MainWindow.Instance.LocationChanged += Owner_LocationChanged;
                // Following the main window's moves and resizes lets a pinned window travel with
                // it. These handlers keep this window reachable from MainWindow.Instance until
                // Window_Closed removes them.
                MainWindow.Instance.SizeChanged += Owner_SizeChanged;

                SourceInitialized += Window_SourceInitialized;
                LocationChanged += Window_LocationChanged;
                SizeChanged += Window_SizeChanged;
                Closed += Window_Closed;

                // DependencyPropertyDescriptor.AddValueChanged keeps a strong reference to this
                // window, which is why Window_Closed calls the matching RemoveValueChanged for
                // each of these four.
                DependencyPropertyDescriptor.FromProperty(MinWidthProperty, typeof(FrameworkElement)).AddValueChanged(this, Window_MinMaxWidthHeightChanged);
                DependencyPropertyDescriptor.FromProperty(MaxWidthProperty, typeof(FrameworkElement)).AddValueChanged(this, Window_MinMaxWidthHeightChanged);
                DependencyPropertyDescriptor.FromProperty(MinHeightProperty, typeof(FrameworkElement)).AddValueChanged(this, Window_MinMaxWidthHeightChanged);
                DependencyPropertyDescriptor.FromProperty(MaxHeightProperty, typeof(FrameworkElement)).AddValueChanged(this, Window_MinMaxWidthHeightChanged);
            }
        }

        /// <summary>
        /// IsModal property
        /// </summary>
        public static readonly DependencyProperty IsModalProperty;
        public bool IsModal
        {
            get { return (bool)GetValue(IsModalProperty); }
            set { SetValue(IsModalProperty, value); }
        }

        public static readonly DependencyProperty IsTopModalProperty;
        public bool IsTopModal
        {
            get { return (bool)GetValue(IsTopModalProperty); }
            set { SetValue(IsTopModalProperty, value); }
        }

        /// <summary>
        /// ModalFade property
        /// </summary>
        public static readonly DependencyProperty ModalFadeProperty;
        public double ModalFade
        {
            get { return (double)GetValue(ModalFadeProperty); }
            set { SetValue(ModalFadeProperty, value); }
        }

        /// <summary>
        /// HasHelp property
        /// </summary>
        public static readonly DependencyProperty HasHelpProperty;
        public bool HasHelp
        {
            get { return (bool)GetValue(HasHelpProperty); }
            set { SetValue(HasHelpProperty, value); }
        }

        /// <summary>
        /// IsClosable property
        /// </summary>
        public static readonly DependencyProperty IsClosableProperty;
        public bool IsClosable
        {
            get { return (bool)GetValue(IsClosableProperty); }
            set { SetValue(IsClosableProperty, value); }
        }

        /// <summary>
        /// IsPinnable property
        /// </summary>
        public static readonly DependencyProperty IsPinnableProperty;
        public bool IsPinnable
        {
            get { return (bool)GetValue(IsPinnableProperty); }
            set { SetValue(IsPinnableProperty, value); }
        }

        /// <summary>
        /// Pin() method
        /// </summary>
        public void Pin()
        {
            // Setting IsPinned to true recomputes PinnedX and PinnedY from the current position in
            // the changed callback, so pinning keeps the window where it is rather than moving it
            // to the old ratios.
            SetValue(IsPinnedProperty, true);
        }

        /// <summary>
        /// Pin(double, double) method
        /// </summary>
        public void Pin(double x, double y)
        {
            // IsPinned must be set before the ratios. If it flips from false to true, its callback
            // overwrites PinnedX and PinnedY from the absolute position, and the two calls that
            // follow then replace those values with x and y.
            SetValue(IsPinnedProperty, true);
            SetValue(PinnedXProperty, x);
            SetValue(PinnedYProperty, y);
        }

        /// <summary>
        /// Unpin() method
        /// </summary>
        public void Unpin()
        {
            // The callback's SyncPin does nothing once IsPinned is false, so unpinning leaves the
            // window at its current Left and Top.
            SetValue(IsPinnedProperty, false);
        }

        /// <summary>
        /// IsPinned property
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty;
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// PinnedX property
        /// </summary>
        public static readonly DependencyProperty PinnedXProperty;
        public double PinnedX
        {
            get { return (double)GetValue(PinnedXProperty); }
            set { SetValue(PinnedXProperty, value); }
        }

        /// <summary>
        /// PinnedY property
        /// </summary>
        public static readonly DependencyProperty PinnedYProperty;
        public double PinnedY
        {
            get { return (double)GetValue(PinnedYProperty); }
            set { SetValue(PinnedYProperty, value); }
        }

        /// <summary>
        /// HorizontalResize property
        /// </summary>
        public static readonly DependencyProperty HorizontalResizeProperty;
        public ResizeModes HorizontalResize
        {
            get { return (ResizeModes)GetValue(HorizontalResizeProperty); }
            set { SetValue(HorizontalResizeProperty, value); }
        }

        /// <summary>
        /// VerticalResize property
        /// </summary>
        public static readonly DependencyProperty VerticalResizeProperty;
        public ResizeModes VerticalResize
        {
            get { return (ResizeModes)GetValue(VerticalResizeProperty); }
            set { SetValue(VerticalResizeProperty, value); }
        }

        /// <summary>
        /// Gets the UE3Host
        /// </summary>
        public override UE3Host UE3Host
        {
            // Every child window uses the main window's host, and gets null while
            // MainWindow.Instance is null.
            get { return MainWindow.Instance != null ? MainWindow.Instance.UE3Host : null; }
        }

        /// <summary>
        /// OnApplyTemplate() overload
        /// </summary>
        public override void OnApplyTemplate()
        {
            // A template can be applied more than once, so handlers are detached from the previous
            // grip before the new one is looked up. Otherwise a discarded grip would still drive
            // resizes.
            base.OnApplyTemplate();

            // Unbind events from the resize grip
            if (m_ResizeGrip != null)
            {
                m_ResizeGrip.DragStarted -= ResizeGrip_DragStarted;
                m_ResizeGrip.DragCompleted -= ResizeGrip_DragCompleted;
            }

            // Bind events to the resize grip
            m_ResizeGrip = GetTemplateChild(ms_ResizeGripName) as MuResizeGrip;

            // If the template has no PART_ResizeGrip, or that part is not a MuResizeGrip, the
            // window gets no grip handling.
            if (m_ResizeGrip != null)
            {
                m_ResizeGrip.DragStarted += ResizeGrip_DragStarted;
                m_ResizeGrip.DragCompleted += ResizeGrip_DragCompleted;
            }
        }

        /// <summary>
        /// ResizeGrip_DragStarted() event handler
        /// </summary>
        private void ResizeGrip_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Turning AutoSizable into Sizable before the drag fires the resize-mode callback, so
            // SyncResize drops SizeToContent on that axis and the user's new size sticks. For
            // example, horizontal AutoSizable with vertical Auto becomes Sizable and Auto, which
            // gives SizeToContent.Height.
            if (HorizontalResize == ResizeModes.AutoSizable)
            {
                HorizontalResize = ResizeModes.Sizable;
            }

            if (VerticalResize == ResizeModes.AutoSizable)
            {
                VerticalResize = ResizeModes.Sizable;
            }

            // IsInResize must be true while OnHandleMessage enforces Fixed axes, and StartResize
            // supplies the m_OriginalSize those checks read.
            IsInResize = true;
            StartResize();
        }

        /// <summary>
        /// ResizeGrip_DragCompleted() event handler
        /// </summary>
        private void ResizeGrip_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Clearing IsInResize first stops the Fixed-axis clamp before EndResize resizes and
            // repositions the window.
            IsInResize = false;
            EndResize();
        }

        /// <summary>
        /// IsPinnableProperty_Changed() event handler
        /// </summary>
        private static void IsPinnableProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            // The same static callback serves every instance, so the sender is cast back to the
            // window it was raised for.
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                win.SyncPin();
            }
        }

        /// <summary>
        /// IsPinnedProperty_Changed() event handler
        /// </summary>
        private static void IsPinnedProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                // Only a change to true recomputes the ratios, and WPF calls this callback only
                // when the value actually changes, so setting true on an already pinned window
                // keeps its stored ratios.
                if ((bool)e.NewValue)
                {
                    Point newPos = win.GetPinnedLocationFromAbsolute();
                    win.PinnedX = newPos.X;
                    win.PinnedY = newPos.Y;
                }

                win.SyncPin();
            }
        }

        /// <summary>
        /// PinnedXProperty_Changed() event handler
        /// </summary>
        private static void PinnedXProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                win.SyncPin();
            }
        }

        /// <summary>
        /// PinnedXProperty_CoerceValue() event handler
        /// </summary>
        private static object PinnedXProperty_CoerceValue(DependencyObject obj, object value)
        {
            // For example, 1.3 is stored as 1.0, which puts the window against the right edge of
            // the pinnable bounds.
            return ((double)value).Clamp(0.0, 1.0);
        }

        /// <summary>
        /// PinnedYProperty_Changed() event handler
        /// </summary>
        private static void PinnedYProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                win.SyncPin();
            }
        }

        /// <summary>
        /// PinnedYProperty_CoerceValue() event handler
        /// </summary>
        private static object PinnedYProperty_CoerceValue(DependencyObject obj, object value)
        {
            return ((double)value).Clamp(0.0, 1.0);
        }

        /// <summary>
        /// HorizontalResizeProperty_Changed() event handler
        /// </summary>
        private static void HorizontalResizeProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            // A change on either axis recomputes the combined SizeToContent, because one
            // SizeToContent value describes both axes.
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                win.SyncResize();
            }
        }

        /// <summary>
        /// VerticalResizeProperty_Changed() event handler
        /// </summary>
        private static void VerticalResizeProperty_Changed(object obj, DependencyPropertyChangedEventArgs e)
        {
            ChildWindow win = obj as ChildWindow;

            if (win != null)
            {
                win.SyncResize();
            }
        }

        /// <summary>
        /// OnHandleMessage() overload
        /// </summary>
        protected override IntPtr OnHandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((WM)msg)
            {
                // While a resize is in progress, any Fixed axis is forced back to the size
                // captured at its start, so only the other axis can change.
                case WM.WINDOWPOSCHANGING:
                    {
                        if (IsInResize)
                        {
                            if (HorizontalResize == ResizeModes.Fixed || VerticalResize == ResizeModes.Fixed)
                            {
                                // Get the window pos
                                var pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                                // WINDOWPOS flags say whether this change includes a size. NO_SIZE
                                // means a pure move, which is left untouched.
                                SWP flags = (SWP)pos.flags;

                                // Don't come into play when the user is manually resizing
                                if (!flags.HasFlag(SWP.NO_SIZE))
                                {
                                    if (HorizontalResize == ResizeModes.Fixed)
                                    {
                                        // m_OriginalSize is set by StartResize and is null outside
                                        // a resize, so this relies on IsInResize only being true
                                        // after StartResize has run. The double width is truncated
                                        // to whole pixels, so 300.7 becomes 300.
                                        pos.cx = (int)m_OriginalSize.Value.Width;
                                    }

                                    if (VerticalResize == ResizeModes.Fixed)
                                    {
                                        pos.cy = (int)m_OriginalSize.Value.Height;
                                    }

                                    // Save back to pos
                                    Marshal.StructureToPtr(pos, lParam, true);

                                    // Forget about this message
                                    handled = true;
                                }
                            }
                        }

                        break;
                    }

                // A wheel message that arrives while the pointer is outside this window goes to
                // the host as well, so the host still receives the wheel.
                case WM.MOUSEWHEEL:
                    {
                        if (!IsMouseOver)
                        {
                            // Fall back through to the host
                            UE3Host.HandleChildWindowMessage(hwnd, msg, wParam, lParam, ref handled);
                        }

                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            // Every message, including one marked handled above, still passes through
            // base.OnHandleMessage.
            return base.OnHandleMessage(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Owner_LocationChanged() event handler
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            // Recomputes Left and Top from the stored ratios against the main window's new
            // rectangle. Nothing happens if this window is unpinned.
            SyncPin();
        }

        /// <summary>
        /// Owner_SizeChanged() event handler
        /// </summary>
        private void Owner_SizeChanged(object sender, EventArgs e)
        {
            SyncPin();
        }

        /// <summary>
        /// Window_SourceInitialized() event handler
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // SyncResize runs first so SizeToContent is set before SyncPin places the window using
            // ActualWidth and ActualHeight.
            SyncResize();
            SyncPin();
        }

        /// <summary>
        /// Window_SizeChanged() event handler
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // During a user move or resize, SyncPin would snap the window back to its old ratios.
            // It is skipped then, and EndResize stores the new ratios once the drag ends.
            if (!IsInSizeMove)
            {
                SyncPin();
            }
        }

        /// <summary>
        /// Window_LocationChanged() event handler
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if (!IsInSizeMove)
            {
                SyncPin();
            }
        }

        /// <summary>
        /// Window_Closed() event handler
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Undoes every subscription from the constructor in the same groups, so the main
            // window and the property descriptors stop referencing this window.
            MainWindow.Instance.LocationChanged -= Owner_LocationChanged;
            MainWindow.Instance.SizeChanged -= Owner_SizeChanged;

            SourceInitialized -= Window_SourceInitialized;
            LocationChanged -= Window_LocationChanged;
            SizeChanged -= Window_SizeChanged;
            Closed -= Window_Closed;

            DependencyPropertyDescriptor.FromProperty(MinWidthProperty, typeof(FrameworkElement)).RemoveValueChanged(this, Window_MinMaxWidthHeightChanged);
            DependencyPropertyDescriptor.FromProperty(MaxWidthProperty, typeof(FrameworkElement)).RemoveValueChanged(this, Window_MinMaxWidthHeightChanged);
            DependencyPropertyDescriptor.FromProperty(MinHeightProperty, typeof(FrameworkElement)).RemoveValueChanged(this, Window_MinMaxWidthHeightChanged);
            DependencyPropertyDescriptor.FromProperty(MaxHeightProperty, typeof(FrameworkElement)).RemoveValueChanged(this, Window_MinMaxWidthHeightChanged);

            // Over-ride any bad input focus stuff
            MainWindow.Instance.Focus();
        }

        /// <summary>
        /// Window_MinMaxWidthHeightChanged() event handler
        /// </summary>
        private void Window_MinMaxWidthHeightChanged(object sender, EventArgs e)
        {
            // These callbacks can fire while properties are still being set during initialization.
            // SizeToContent is only recomputed afterwards.
            if (IsInitialized)
            {
                SyncResize();
            }
        }

        /// <summary>
        /// OnCloseButtonClick() event handler
        /// </summary>
        protected override void OnCloseButtonClick(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Recalculate the window's pinned bounds
        /// </summary>
        public void RecalculatePin()
        {
            // Runs after a move or resize ends. It stores new ratios if the window sits fully
            // inside the main window's rectangle, and otherwise unpins it so it stays where the
            // user left it. The inside test uses the whole main window, while the ratios use the
            // bounds inset by PinMargin. So a window dropped inside the margin gets ratios outside
            // 0 to 1, which are clamped, and SyncPin then moves it to the margin edge.
            if (IsInitialized)
            {
                // If we're not in any problematic state...
                if (IsPinnable && IsPinned && !double.IsNaN(ActualWidth) && ActualWidth > 0.0 && !double.IsNaN(ActualWidth) && ActualHeight > 0.0)
                {
                    // If it was within the main window bounds during the resize
                    if (IsWithinMainWindowBounds())
                    {
                        // Find our location in the pinned window
                        Point pos = GetPinnedLocationFromAbsolute();

                        // Set the pinned X/Y
                        Pin(pos.X, pos.Y);

                        // Sync pinning
                        SyncPin();
                    }
                    else
                    {
                        // Unpin it
                        Unpin();
                    }
                }
            }
        }

        /// <summary>
        /// Sync the pinned coordinates
        /// </summary>
        public void SyncPin()
        {
            // Does nothing for an unpinned window or one with no measured size yet. This is the
            // only place that writes Left and Top from the ratios.
            if (IsInitialized)
            {
                // If pinnable, and it's pinned...
                if (IsPinnable && IsPinned && !double.IsNaN(ActualWidth) && !double.IsNaN(ActualHeight))
                {
                    // Calculate bounds
                    Rect bounds = GetPinnableBounds();

                    // Nothing to place against while the main window is minimised or hidden
                    if (bounds.IsEmpty)
                    {
                        // GetPinnableBounds returns Rect.Empty while the main window is minimised,
                        // hidden or absent.
                        return;
                    }

                    // Center these
                    double x = bounds.X + ActualWidth / 2.0;
                    double y = bounds.Y + ActualHeight / 2.0;
                    // compWidth and compHeight are the room left for the window to travel. With
                    // bounds.X 100, bounds.Width 1000, ActualWidth 200 and PinnedX 0.5, x is 200,
                    // compWidth is 800 and Left becomes 200 + 400 − 100 = 500, centring the window
                    // in 100..1100. A PinnedX of 0 gives Left 100, and 1 gives Left 900, so the
                    // right edge sits at 1100.
                    double compWidth = bounds.Width - ActualWidth;
                    double compHeight = bounds.Height - ActualHeight;

                    // Calculate position
                    Left = x + compWidth * PinnedX - ActualWidth / 2.0;
                    Top = y + compHeight * PinnedY - ActualHeight / 2.0;
                }
            }
        }

        /// <summary>
        /// Checks if the window is currently within the bounds of the main window
        /// </summary>
        private bool IsWithinMainWindowBounds()
        {
            MainWindow main = MainWindow.Instance;

            if (main != null)
            {
                // All four edges must lie inside the main window's rectangle. Touching an edge
                // counts as inside, and overhanging by any amount does not.
                if (Top >= main.Top && Left >= main.Left &&
                    Top + ActualHeight <= main.Top + main.ActualHeight &&
                    Left + ActualWidth <= main.Left + main.ActualWidth)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the absolute bounds in which this window can pin to
        /// </summary>
        private Rect GetPinnableBounds()
        {
            MainWindow main = MainWindow.Instance;

            // Without a visible, non-minimised main window there is nothing to pin against, so
            // Rect.Empty is returned.
            if (main != null && main.WindowState != WindowState.Minimized && main.IsVisible)
            {
                Rect desktopBounds;

                // A maximised main window is measured by the working area of the screen that
                // contains its top-left point, rather than by its own Left, Top and size.
                if (main.WindowState == WindowState.Maximized)
                {
                    System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)main.Left, (int)main.Top));
                    desktopBounds = new Rect(workingArea.Left, workingArea.Top, workingArea.Width, workingArea.Height);
                }
                else
                {
                    desktopBounds = new Rect(main.Left, main.Top, main.ActualWidth, main.ActualHeight);
                }

                // PinMargin insets the bounds. For example, a 1200 by 800 main window at 0,0 with
                // a margin of 10 on every side gives bounds of 10,10 with size 1180 by 780.
                // Math.Max keeps width and height at zero or above when the margins exceed the
                // size.
                Thickness margin = main.PinMargin;
                Rect bounds = new Rect(
                    desktopBounds.Left + margin.Left,
                    desktopBounds.Top + margin.Top,
                    Math.Max(0.0, desktopBounds.Width - (margin.Left + margin.Right)),
                    Math.Max(0.0, desktopBounds.Height - (margin.Top + margin.Bottom)));

                return bounds;
            }

            return Rect.Empty;
        }

        /// <summary>
        /// Calculates PinnedX and PinnedY from the absolute location
        /// </summary>
        private Point GetPinnedLocationFromAbsolute()
        {
            Rect bounds = GetPinnableBounds();

            // A window larger than the bounds has no room to travel, so it gets the centre.
            // Rect.Empty has negative infinite width, so a minimised or hidden main window also
            // takes this path.
            if (ActualWidth > bounds.Width || ActualHeight > bounds.Height)
            {
                // The window no longer fits inside the bounds, don't allow it out
                return new Point(0.5, 0.5);
            }

            // Center these
            double xBase = bounds.Left + ActualWidth / 2.0;
            // This is the inverse of SyncPin. With bounds left 100, width 1000, ActualWidth 200
            // and Left 500, the centre x is 600, xBase is 200 and compWidth is 800, giving (600 −
            // 200) / 800 = 0.5.
            double compWidth = bounds.Width - ActualWidth;
            double yBase = bounds.Top + ActualHeight / 2.0;
            double compHeight = bounds.Height - ActualHeight;

            // X/Y
            double x = Left + ActualWidth / 2.0;
            double y = Top + ActualHeight / 2.0;

            // Calculate position
            double newX = ((x - xBase) / compWidth);
            // Results can fall outside 0 to 1 when the window lies partly outside the bounds. The
            // coerce callbacks clamp them once they are assigned.
            double newY = ((y - yBase) / compHeight);

            // Return
            return new Point(newX, newY);
        }

        /// <summary>
        /// Initializes the resizing of the window
        /// </summary>
        private void StartResize()
        {
            // Captures the size that OnHandleMessage holds any Fixed axis to while the resize
            // lasts.
            m_OriginalSize = new Size(ActualWidth, ActualHeight);
        }

        /// <summary>
        /// Concludes the resizing of the window
        /// </summary>
        private void EndResize()
        {
            // Reapplies SizeToContent, because a user resize switches a WPF window to
            // SizeToContent.Manual. It then stores the ratios for the new position, and last
            // clears the snapshot so no later message can use a stale size.
            SyncResize();
            RecalculatePin();
            m_OriginalSize = null;
        }

        /// <summary>
        /// Synchronizes the resizing modes to the UI
        /// </summary>
        private void SyncResize()
        {
            // Locals
            var hr = HorizontalResize;
            var vr = VerticalResize;

            // Auto and AutoSizable both size to content, while Fixed and Sizable both leave the
            // size manual on that axis.
            bool hrAuto = false;
            switch (hr)
            {
                case ResizeModes.Auto:
                case ResizeModes.AutoSizable:
                    hrAuto = true;
                    break;
            }

            bool vrAuto = false;
            switch (vr)
            {
                case ResizeModes.Auto:
                case ResizeModes.AutoSizable:
                    vrAuto = true;
                    break;
            }

            // The logic
            if (hrAuto && vrAuto)
            {
                // For example, horizontal Fixed with vertical Auto takes the vrAuto branch and
                // gives SizeToContent.Height.
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            else if (hrAuto)
            {
                SizeToContent = System.Windows.SizeToContent.Width;
            }
            else if (vrAuto)
            {
                SizeToContent = System.Windows.SizeToContent.Height;
            }
            else // Fixed or resizable
            {
                SizeToContent = System.Windows.SizeToContent.Manual;
            }
        }

        /// <summary>
        /// OnEnterSizeMove() overload
        /// </summary>
        protected override void OnEnterSizeMove()
        {
            // Base
            base.OnEnterSizeMove();

            // Start resize
            StartResize();
        }

        /// <summary>
        /// OnExitSizeMove() overload
        /// </summary>
        protected override void OnExitSizeMove()
        {
            // Base
            base.OnExitSizeMove();

            // End resize
            EndResize();
        }

        /// <summary>
        /// Null outside a resize. Set by StartResize and cleared by EndResize.
        /// </summary>
        private Size? m_OriginalSize;

        /// <summary>
        /// Template part name of the resize grip that OnApplyTemplate binds to.
        /// </summary>
        private const string ms_ResizeGripName = "PART_ResizeGrip";
        private MuResizeGrip m_ResizeGrip;
    }
}
