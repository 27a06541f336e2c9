// Stands in for the Windows.Win32.UI.WindowsAndMessaging types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.WindowsAndMessaging;

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate BOOL WNDENUMPROC(HWND param0, LPARAM param1);

/// <summary>
/// Only some members are declared here, unlike the generated enum, which also has others such as
/// SW_SHOWMINNOACTIVE (7) and SW_SHOWDEFAULT (10); the values given match Win32's.
/// </summary>
internal enum SHOW_WINDOW_CMD
{
	SW_HIDE = 0,
	SW_SHOWNORMAL = 1,
	SW_SHOWMINIMIZED = 2,
	SW_SHOWMAXIMIZED = 3,
	SW_SHOWNOACTIVATE = 4,
	SW_SHOW = 5,
	SW_MINIMIZE = 6,
	SW_SHOWNA = 8,
	SW_RESTORE = 9,
}

internal enum SYSTEM_METRICS_INDEX
{
	SM_CXSCREEN = 0,
	SM_CYSCREEN = 1,
	SM_XVIRTUALSCREEN = 76,
	SM_YVIRTUALSCREEN = 77,
	SM_CXVIRTUALSCREEN = 78,
	SM_CYVIRTUALSCREEN = 79,
	SM_CMONITORS = 80,
	SM_DIGITIZER = 94,
}

internal enum GET_WINDOW_CMD : uint
{
	GW_HWNDFIRST = 0U,
	GW_HWNDLAST = 1U,
	GW_HWNDNEXT = 2U,
	GW_HWNDPREV = 3U,
	GW_OWNER = 4U,
	GW_CHILD = 5U,
}

internal enum WINDOW_LONG_PTR_INDEX
{
	GWL_EXSTYLE = -20,
	GWL_STYLE = -16,
}

[Flags]
internal enum SET_WINDOW_POS_FLAGS : uint
{
	SWP_NOSIZE = 0x00000001,
	SWP_NOMOVE = 0x00000002,
	SWP_NOZORDER = 0x00000004,
	SWP_NOREDRAW = 0x00000008,
	SWP_NOACTIVATE = 0x00000010,
	SWP_FRAMECHANGED = 0x00000020,
	SWP_SHOWWINDOW = 0x00000040,
	SWP_HIDEWINDOW = 0x00000080,
	SWP_NOCOPYBITS = 0x00000100,
	SWP_NOOWNERZORDER = 0x00000200,
	SWP_NOSENDCHANGING = 0x00000400,
	SWP_ASYNCWINDOWPOS = 0x00004000,
}

internal partial struct WINDOWPLACEMENT
{
	internal uint length;
	internal uint flags;
	internal SHOW_WINDOW_CMD showCmd;
	internal Point ptMinPosition;
	internal Point ptMaxPosition;
	internal RECT rcNormalPosition;
}

internal partial struct WINDOWPOS
{
	internal HWND hwnd;
	internal HWND hwndInsertAfter;
	internal int x;
	internal int y;
	internal int cx;
	internal int cy;
	internal SET_WINDOW_POS_FLAGS flags;
}
