/*
 * Declares the Win32 constants, structures and P/Invoke entry points the UI code uses to handle
 * window messages, place windows against monitors and the taskbar, read the cursor and pixels, and
 * show the system menu. Enum values are the Windows values, and the structures follow the Windows
 * layouts field for field, so their field order must not change.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelix.UI.Library
{
	/// <summary>
	/// The user32, gdi32 and shell32 messages, structures and functions the windows and hosts use.
	/// </summary>
	public static class Win32
	{
		#region Enums

		/// <summary>
		/// Window messages, under both the short names and the WM_ names.
		/// </summary>
		public enum WM : int
		{
			MOUSEACTIVATE = 0x0021,
			GETMINMAXINFO = 0x0024,
			WINDOWPOSCHANGING = 0x0046,
			/// <summary>
			/// The keyboard messages from KEYDOWN to SYSDEADCHAR are consecutive, running from
			/// 0x0100 to 0x0107.
			/// </summary>
			KEYDOWN = 0x0100,
			KEYUP = 0x0101,
			CHAR = 0x0102,
			DEADCHAR = 0x0103,
			SYSKEYDOWN = 0x0104,
			SYSKEYUP = 0x0105,
			SYSCHAR = 0x0106,
			SYSDEADCHAR = 0x0107,
			SYSCOMMAND = 0x0112,
			MOUSEWHEEL = 0x020A,
			ENTERSIZEMOVE = 0x0231,
			EXITSIZEMOVE = 0x0232,

			/// <summary>
			/// These aliases share values with the short names, so both names give the same
			/// message.
			/// </summary>
			WM_KEYDOWN = KEYDOWN,
			WM_KEYUP = KEYUP,
			WM_CHAR = CHAR,
			WM_DEADCHAR = DEADCHAR,
			WM_SYSKEYDOWN = SYSKEYDOWN,
			WM_SYSKEYUP = SYSKEYUP,
			WM_SYSCHAR = SYSCHAR,
			WM_SYSDEADCHAR = SYSDEADCHAR,
			WM_MOUSEWHEEL = MOUSEWHEEL
		}

		public enum VirtualKeys : ushort
		{
			VK_TAB = 0x09,
			VK_RETURN = 0x0D,
			VK_SPACE = 0x20,
			VK_LEFT = 0x25,
			VK_UP = 0x26,
			VK_RIGHT = 0x27,
			VK_DOWN = 0x28,
			/// <summary>
			/// VK_ADD and VK_SUBTRACT are the keypad keys, while VK_OEM_PLUS and VK_OEM_MINUS are
			/// the main keyboard's plus and minus keys.
			/// </summary>
			VK_ADD = 0x6B,
			VK_SUBTRACT = 0x6D,
			VK_RMENU = 0xA5,
			VK_OEM_PLUS = 0xBB,
			VK_OEM_MINUS = 0xBD
		}

		[Flags]
		public enum WindowStyle : uint
		{
			WS_VISIBLE = 0x10000000,
			WS_CHILD = 0x40000000,

			Visible = WS_VISIBLE,
			Child = WS_CHILD
		}

		[Flags]
		public enum WindowStyleEx : uint
		{
			None = 0
		}

		public enum SC : int
		{
			/// <summary>
			/// Compare this with the wParam of WM_SYSCOMMAND masked by 0xFFF0, because Windows uses
			/// the low four bits.
			/// </summary>
			CLOSE = 0xF060
		}

		[Flags]
		public enum SWP : uint
		{
			/// <summary>
			/// Keeps the window's size, so the cx and cy passed to SetWindowPos are ignored.
			/// </summary>
			NO_SIZE = 0x0001
		}

		public enum MonitorOptions : uint
		{
			/// <summary>
			/// A window that lies off every monitor is matched to the nearest one instead of
			/// getting no monitor.
			/// </summary>
			MONITOR_DEFAULTTONEAREST = 0x00000002
		}

		public enum MouseActivateFlags : int
		{
			/// <summary>
			/// Returned from WM_MOUSEACTIVATE so the click reaches the window without activating
			/// it.
			/// </summary>
			MOUSEACTIVATE_NOACTIVATE = 3
		}

		public enum ABMsg : int
		{
			ABM_GETSTATE = 4,
			/// <summary>
			/// GETSTATE returns the taskbar's auto-hide and always-on-top flags, and GETTASKBARPOS
			/// fills rc and uEdge of APPBARDATA, with uEdge taking an ABEdge value.
			/// </summary>
			ABM_GETTASKBARPOS = 5
		}

		public enum ABEdge : int
		{
			ABE_LEFT = 0,
			ABE_TOP = 1,
			ABE_RIGHT = 2,
			ABE_BOTTOM = 3
		}

		#endregion

		#region Structures

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X;
			public int Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			/// <summary>
			/// Right and Bottom lie just past the area, so the width is Right - Left: Left 100 and
			/// Right 400 give 300.
			/// </summary>
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MINMAXINFO
		{
			public POINT ptReserved;
			/// <summary>
			/// The WM_GETMINMAXINFO handler fills this through the lParam pointer, and ptMaxSize
			/// and ptMaxPosition set where a maximized window goes.
			/// </summary>
			public POINT ptMaxSize;
			public POINT ptMaxPosition;
			public POINT ptMinTrackSize;
			public POINT ptMaxTrackSize;
		}

		/// <summary>
		/// A class, so GetMonitorInfo fills it in place; cbSize is set on construction.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class MONITORINFO
		{
			public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
			public RECT rcMonitor;
			/// <summary>
			/// rcWork is rcMonitor minus the taskbar and other app bars, in screen coordinates.
			/// </summary>
			public RECT rcWork;
			public int dwFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct APPBARDATA
		{
			/// <summary>
			/// Must be set to Marshal.SizeOf(typeof(APPBARDATA)) before calling SHAppBarMessage.
			/// </summary>
			public int cbSize;
			public IntPtr hWnd;
			public uint uCallbackMessage;
			public uint uEdge;
			public RECT rc;
			public IntPtr lParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPOS
		{
			/// <summary>
			/// WM_WINDOWPOSCHANGING passes this through lParam, and changing x, y, cx or cy there
			/// changes where the window ends up.
			/// </summary>
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public uint flags;
		}

		#endregion

		#region user32

		/// <summary>
		/// SendMessage waits for the window procedure to answer, while PostMessage queues the
		/// message and returns at once.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Returns IntPtr.Zero on failure, and SetLastError lets Marshal.GetLastWin32Error give the
		/// reason.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr CreateWindowEx(WindowStyleEx exStyle, string className, string windowName, WindowStyle style,
			int x, int y, int width, int height, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr param);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool DestroyWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, uint cmd);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

		[DllImport("user32.dll")]
		public static extern bool GetCursorPos(out POINT point);

		/// <summary>
		/// Each DC obtained from GetWindowDC must be handed back through ReleaseDC with the same
		/// window.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// Passing revert as false gives the menu itself, ready for showing or changing.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

		/// <summary>
		/// With TPM_RETURNCMD the result is the chosen command, zero when the menu is dismissed.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr TrackPopupMenuEx(IntPtr hMenu, uint flags, int x, int y, IntPtr hWnd, IntPtr tpm);

		[DllImport("user32.dll")]
		public static extern IntPtr MonitorFromWindow(IntPtr hWnd, MonitorOptions flags);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO info);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string className, string windowName);

		#endregion

		#region gdi32

		/// <summary>
		/// Returns a COLORREF, laid out 0x00BBGGRR.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern uint GetPixel(IntPtr hDC, int x, int y);

		#endregion

		#region shell32

		/// <summary>
		/// What the return value means depends on msg: state flags for ABM_GETSTATE, and nonzero on
		/// success for ABM_GETTASKBARPOS.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern uint SHAppBarMessage(int msg, ref APPBARDATA data);

		#endregion
	}
}
