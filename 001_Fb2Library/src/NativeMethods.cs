using System;
using System.Runtime.InteropServices;

/// <summary>
/// Shell calls the file type lists use: a file type's name, icon and icon location.
/// </summary>
internal static class NativeMethods
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int index;
		public uint dwAttributes;
		// With SHGFI_ICONLOCATION the shell puts the file holding the icon here.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szIconLocation;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	[Flags]
	public enum AssocFlags : uint
	{
		NoTruncate = 0x20
	}

	public enum AssocStringType
	{
		FriendlyAppName = 4
	}

	// Returns an HRESULT; with a null buffer it only reports the length the answer needs.
	[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
	public static extern uint AssocQueryString(AssocFlags flags, AssocStringType str, string pszAssoc, string pszExtra, System.Text.StringBuilder pszOut, ref uint pcchOut);

	[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
	public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

	[DllImport("user32.dll")]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool DestroyIcon(IntPtr hIcon);

	[Flags]
	public enum EXECUTION_STATE : uint
	{
		ES_DISPLAY_REQUIRED = 0x00000002,
		ES_CONTINUOUS = 0x80000000
	}

	// The reader keeps the display on while a book is open, if the settings ask for it.
	[DllImport("kernel32.dll")]
	public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

	// Bringing a window to the front from a background thread: join the foreground thread's input
	// queue (attach 1), set the window foreground, show it, detach again (attach 0).
	[DllImport("user32.dll")]
	public static extern IntPtr GetForegroundWindow();

	[DllImport("kernel32.dll")]
	public static extern IntPtr GetCurrentThreadId();

	[DllImport("user32.dll")]
	public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

	[DllImport("user32.dll")]
	public static extern bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, int fAttach);

	[DllImport("user32.dll")]
	public static extern bool SetForegroundWindow(IntPtr hWnd);

	[DllImport("user32.dll")]
	public static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

	// The label menu keeps its resizing within the work area of the nearest monitor.
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public static NativeRect FromRect(System.Windows.Rect rect)
		{
			return new NativeRect { left = (int)rect.Left, top = (int)rect.Top, right = (int)rect.Right, bottom = (int)rect.Bottom };
		}

		public System.Windows.Rect ToRect()
		{
			return new System.Windows.Rect(left, top, right - left, bottom - top);
		}
	}

	// MONITORINFO: size must hold the structure's size before the call.
	[StructLayout(LayoutKind.Sequential)]
	public sealed class NativeWindowInfo
	{
		public int size;
		public NativeRect monitor;
		public NativeRect workArea;
		public int flags;
	}

	[DllImport("user32.dll")]
	public static extern IntPtr MonitorFromRect(ref NativeRect lprc, int dwFlags);

	[DllImport("user32.dll")]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool GetMonitorInfo(HandleRef hMonitor, [In, Out] NativeWindowInfo lpmi);
}
