/*
 * Base for application windows. At runtime, though not in the designer, it merges shared control
 * resources and the theme into each window and tracks the close button of the templated title bar.
 * Once the native handle exists, it hooks the window's message loop. Mouse activation is refused
 * for non-focusable windows, and entering or leaving the system move/size loop toggles IsInMove.
 * Keyboard messages are passed to the UE3Host. On close it detaches the title bar, its own event
 * handlers and all bindings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using Garvelix.UI.Library;
using static Garvelix.UI.Library.Win32;
using Garvelix.UI.View.Controls;
using Garvelix.UI.View.Diagnostics;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.WindowPanes
{
	[TemplatePart(Name="PART_TitleBar", Type=typeof(TitleBar))]
	public abstract class BaseWindow : Window
	{
		public static readonly DependencyProperty TitleBarStyleProperty = DependencyProperty.Register("TitleBarStyle", typeof(Style), typeof(BaseWindow), new UIPropertyMetadata(null));
		public static readonly DependencyProperty IsInMoveProperty = DependencyProperty.Register("IsInMove", typeof(bool), typeof(BaseWindow), new UIPropertyMetadata(false));
		public static readonly DependencyProperty IsInResizeProperty = DependencyProperty.Register("IsInResize", typeof(bool), typeof(BaseWindow), new UIPropertyMetadata(false));

		/// <summary>
		/// May be null, in which case keyboard messages are not forwarded anywhere.
		/// </summary>
		public abstract UE3Host UE3Host { get; }
		private BindingListener m_Listener;
		/// <summary>
		/// Shared by every window and created on first access through ControlResources.
		/// </summary>
		private static ResourceDictionary ms_ControlResources;
		private WindowInteropHelper m_Helper;
		private TitleBar m_TitleBar;

		static BaseWindow()
		{
			// Makes the default style keyed on BaseWindow apply to all subclasses unless they
			// override the key themselves.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
		}

		protected BaseWindow()
		{
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				this.UseLayoutRounding = true;
				this.Resources.MergedDictionaries.Add(ControlResources);
				// Added after ControlResources; later merged dictionaries are searched first, so
				// theme entries win on key clashes.
				this.Resources.MergedDictionaries.Add(ThemeSelector.Instance);
				m_Helper = new WindowInteropHelper(this);

				Loaded += new RoutedEventHandler(Window_Loaded);
				SourceInitialized += new EventHandler(Window_SourceInitialized);
				Closed += new EventHandler(Window_Closed);

				InitDiagnostics();
			}
		}

		public WindowInteropHelper Helper
		{
			get
			{
				return m_Helper;
			}
		}

		public IntPtr GetHandle()
		{
			// IntPtr.Zero until the native window has been created.
			return m_Helper.Handle;
		}

		public bool IsInSizeMove
		{
			get
			{
				return IsInMove || IsInResize;
			}
		}

		public Style TitleBarStyle
		{
			get
			{
				return (Style)GetValue(TitleBarStyleProperty);
			}
			set
			{
				SetValue(TitleBarStyleProperty, value);
			}
		}

		public bool IsInMove
		{
			get
			{
				return (bool)GetValue(IsInMoveProperty);
			}
			set
			{
				SetValue(IsInMoveProperty, value);
			}
		}

		public bool IsInResize
		{
			get
			{
				return (bool)GetValue(IsInResizeProperty);
			}
			set
			{
				SetValue(IsInResizeProperty, value);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaching from the previous title bar first keeps a re-applied template from leaving
			// a handler on a bar that is no longer shown.
			UnhookTitleBar();
			m_TitleBar = GetTemplateChild("PART_TitleBar") as TitleBar;
			HookTitleBar();
		}

		/// <summary>
		/// Calling this on an already open window restores it from minimized and brings it to the
		/// front with focus.
		/// </summary>
		public void Show()
		{
			if (!IsVisible)
			{
				base.Show();
			}

			if (WindowState == WindowState.Minimized)
			{
				WindowState = WindowState.Normal;
			}

			Activate();
			Focus();
		}

		private void InitDiagnostics()
		{
			m_Listener = new BindingListener(TraceOptions.LogicalOperationStack | TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId | TraceOptions.Callstack);
		}

		private static ResourceDictionary ControlResources
		{
			get
			{
				if (ms_ControlResources == null)
				{
					ms_ControlResources = new ResourceDictionary() { Source = new Uri("GarvelixUIView;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute) };
				}
				return ms_ControlResources;
			}
		}

		private void HookTitleBar()
		{
			if (m_TitleBar != null)
			{
				m_TitleBar.CloseButtonClick += new EventHandler<CancelEventArgs>(TitleBar_CloseButtonClick);
			}
		}

		private void UnhookTitleBar()
		{
			if (m_TitleBar != null)
			{
				m_TitleBar.CloseButtonClick -= new EventHandler<CancelEventArgs>(TitleBar_CloseButtonClick);
			}
		}

		private void Window_Loaded(object sender, EventArgs e)
		{
		}

		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			// SourceInitialized is the first point at which the HwndSource exists, so the message
			// hook can only be added here.
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			hwndSource.AddHook(OnHandleMessage);
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			UnhookTitleBar();
			m_TitleBar = null;

			Loaded -= new RoutedEventHandler(Window_Loaded);
			SourceInitialized -= new EventHandler(Window_SourceInitialized);
			Closed -= new EventHandler(Window_Closed);

			// Clearing bindings after close lets the window stop tracking its sources.
			BindingOperations.ClearAllBindings(this);
		}

		private void TitleBar_CloseButtonClick(object sender, CancelEventArgs e)
		{
			OnCloseButtonClick(e);
		}

		/// <summary>
		/// Receives the title bar's CancelEventArgs; the base implementation does nothing with
		/// them.
		/// </summary>
		protected virtual void OnCloseButtonClick(CancelEventArgs e)
		{
		}

		protected virtual IntPtr OnHandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case (int)WM.MOUSEACTIVATE:
				{
					// Returning MA_NOACTIVATE with handled set lets a click on a non-focusable
					// window go through without activating it.
					if (!Focusable)
					{
						handled = true;
						return new IntPtr((int)MouseActivateFlags.MOUSEACTIVATE_NOACTIVATE);
					}
					break;
				}
				case (int)WM.ENTERSIZEMOVE:
				{
					OnEnterSizeMove();
					break;
				}
				case (int)WM.EXITSIZEMOVE:
				{
					OnExitSizeMove();
					break;
				}
				case (int)WM.KEYDOWN:
				case (int)WM.KEYUP:
				case (int)WM.CHAR:
				case (int)WM.DEADCHAR:
				case (int)WM.SYSKEYDOWN:
				case (int)WM.SYSKEYUP:
				case (int)WM.SYSCHAR:
				case (int)WM.SYSDEADCHAR:
				{
					if (UE3Host != null)
					{
						// The host may set handled, which stops WPF from processing the key
						// message further.
						UE3Host.HandleParentWindowMessage(hwnd, false, msg, wParam, lParam, ref handled);
					}
					break;
				}
			}

			// Every message that reaches here, handled or not, returns zero.
			return IntPtr.Zero;
		}

		protected virtual void OnEnterSizeMove()
		{
			// WM_ENTERSIZEMOVE starts the system's modal move/size loop; IsInSizeMove reads this
			// value.
			SetValue(IsInMoveProperty, true);
		}

		protected virtual void OnExitSizeMove()
		{
			SetValue(IsInMoveProperty, false);
		}
	}
}
