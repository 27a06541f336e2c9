using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Registry;
using Windows.Win32.System.Threading;
using Windows.Win32.System.WinRT;
using Windows.Win32.UI.Accessibility;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal static class PInvoke
{
	internal const uint EVENT_OBJECT_LOCATIONCHANGE = 0x0000800B;
	internal const uint EVENT_OBJECT_REORDER = 0x00008004;
	internal const uint EVENT_SYSTEM_FOREGROUND = 0x00000003;
	internal const uint INFINITE = 0xFFFFFFFF;
	internal const uint NID_EXTERNAL_PEN = 0x00000008;
	internal const uint NID_EXTERNAL_TOUCH = 0x00000002;
	internal const uint NID_INTEGRATED_PEN = 0x00000004;
	internal const uint NID_INTEGRATED_TOUCH = 0x00000001;
	internal const uint PBT_APMRESUMEAUTOMATIC = 0x00000012;
	internal const uint SC_CLOSE = 0x0000F060;
	internal const uint SC_MAXIMIZE = 0x0000F030;
	internal const uint SC_MINIMIZE = 0x0000F020;
	internal const uint SC_RESTORE = 0x0000F120;
	internal const uint WM_CLOSE = 0x00000010;
	internal const uint WM_KEYDOWN = 0x00000100;
	internal const uint WM_KEYUP = 0x00000101;
	internal const uint WM_SYSCOMMAND = 0x00000112;
	internal const uint WM_POWERBROADCAST = 0x00000218;
	internal const uint WM_WINDOWPOSCHANGING = 0x00000046;
	internal const uint WINEVENT_OUTOFCONTEXT = 0x00000000;
	internal static readonly HWND HWND_TOPMOST = (HWND)(-1);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("ADVAPI32.dll", EntryPoint = "RegCloseKey", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern WIN32_ERROR RegCloseKey(HKEY hKey);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("ADVAPI32.dll", EntryPoint = "RegNotifyChangeKeyValue", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern WIN32_ERROR RegNotifyChangeKeyValue(HKEY hKey, BOOL bWatchSubtree, REG_NOTIFY_FILTER dwNotifyFilter, HANDLE hEvent, BOOL fAsynchronous);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL CloseHandle(HANDLE hObject);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "OpenProcess", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern HANDLE OpenProcess(PROCESS_ACCESS_RIGHTS dwDesiredAccess, BOOL bInheritHandle, uint dwProcessId);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "QueryFullProcessImageNameW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows6.0.6000")]
	internal static unsafe extern BOOL QueryFullProcessImageName(HANDLE hProcess, PROCESS_NAME_FORMAT dwFlags, PWSTR lpExeName, uint* lpdwSize);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "FreeLibrary", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern BOOL FreeLibrary(HMODULE hLibModule);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "TerminateProcess", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern BOOL TerminateProcess(HANDLE hProcess, uint uExitCode);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "WaitForMultipleObjects", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern unsafe WAIT_EVENT WaitForMultipleObjects(uint nCount, HANDLE* lpHandles, BOOL bWaitAll, uint dwMilliseconds);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("SHELL32.dll", EntryPoint = "ShellExecuteW", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern HINSTANCE ShellExecute(HWND hwnd, PCWSTR lpOperation, PCWSTR lpFile, PCWSTR lpParameters, PCWSTR lpDirectory, SHOW_WINDOW_CMD nShowCmd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "AllowSetForegroundWindow", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL AllowSetForegroundWindow(uint dwProcessId);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "EnableWindow", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL EnableWindow(HWND hWnd, BOOL bEnable);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "EnumChildWindows", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL EnumChildWindows(HWND hWndParent, [MarshalAs(UnmanagedType.FunctionPtr)] WNDENUMPROC lpEnumFunc, LPARAM lParam);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "EnumWindows", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL EnumWindows([MarshalAs(UnmanagedType.FunctionPtr)] WNDENUMPROC lpEnumFunc, LPARAM lParam);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "FindWindowW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern HWND FindWindow(PCWSTR lpClassName, PCWSTR lpWindowName);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "FindWindowExW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern HWND FindWindowEx(HWND hWndParent, HWND hWndChildAfter, PCWSTR lpszClass, PCWSTR lpszWindow);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "FlashWindow", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern BOOL FlashWindow(HWND hWnd, BOOL bInvert);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetClassNameW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern int GetClassName(HWND hWnd, PWSTR lpClassName, int nMaxCount);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetClientRect", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL GetClientRect(HWND hWnd, RECT* lpRect);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetCursorPos", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL GetCursorPos(Point* lpPoint);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetMonitorInfoW", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, MONITORINFO* lpmi);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetSystemMetrics", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern int GetSystemMetrics(SYSTEM_METRICS_INDEX nIndex);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindow", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern HWND GetWindow(HWND hWnd, GET_WINDOW_CMD uCmd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowLongW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern int GetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowPlacement", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL GetWindowPlacement(HWND hWnd, WINDOWPLACEMENT* lpwndpl);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowRect", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL GetWindowRect(HWND hWnd, RECT* lpRect);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowTextW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern int GetWindowText(HWND hWnd, PWSTR lpString, int nMaxCount);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowTextLengthW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern int GetWindowTextLength(HWND hWnd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetWindowThreadProcessId", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe uint GetWindowThreadProcessId(HWND hWnd, [Optional] uint* lpdwProcessId);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "IsWindowVisible", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL IsWindowVisible(HWND hWnd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "MapVirtualKeyW", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern uint MapVirtualKey(uint uCode, MAP_VIRTUAL_KEY_TYPE uMapType);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "PostMessageW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL PostMessage(HWND hWnd, uint Msg, WPARAM wParam, LPARAM lParam);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "RegisterWindowMessageW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern uint RegisterWindowMessage(PCWSTR lpString);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "SendMessageW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern LRESULT SendMessage(HWND hWnd, uint Msg, WPARAM wParam, LPARAM lParam);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "SetForegroundWindow", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL SetForegroundWindow(HWND hWnd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "SetWindowPos", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, SET_WINDOW_POS_FLAGS uFlags);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "UnhookWinEvent", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern BOOL UnhookWinEvent(HWINEVENTHOOK hWinEventHook);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "SetWinEventHook", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern HWINEVENTHOOK SetWinEventHook(uint eventMin, uint eventMax, HMODULE hmodWinEventProc, [MarshalAs(UnmanagedType.FunctionPtr)] WINEVENTPROC pfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute", ExactSpelling = true)]
	internal static extern unsafe HRESULT DwmSetWindowAttributeNative(HWND hwnd, [MarshalAs(UnmanagedType.U4)] DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);
	[SupportedOSPlatform("windows5.0")]
	internal static WIN32_ERROR RegNotifyChangeKeyValue(SafeHandle hKey, BOOL bWatchSubtree, REG_NOTIFY_FILTER dwNotifyFilter, SafeHandle hEvent, BOOL fAsynchronous)
	{
		bool hKeyAddRef = false;
		bool hEventAddRef = false;
		try
		{
			HKEY __hKey;
			if (hKey is object)
			{
				hKey.DangerousAddRef(ref hKeyAddRef);
				__hKey = (HKEY)hKey.DangerousGetHandle();
			}
			else
			{
				throw new global::System.ArgumentNullException(nameof(hKey));
			}
			HANDLE __hEvent;
			if (hEvent is object)
			{
				hEvent.DangerousAddRef(ref hEventAddRef);
				__hEvent = (HANDLE)hEvent.DangerousGetHandle();
			}
			else
			{
				__hEvent = (HANDLE)global::System.IntPtr.Zero;
			}
			WIN32_ERROR __result = RegNotifyChangeKeyValue(__hKey, bWatchSubtree, dwNotifyFilter, __hEvent, fAsynchronous);
			return __result;
		}
		finally
		{
			if (hKeyAddRef)
				hKey.DangerousRelease();
			if (hEventAddRef)
				hEvent.DangerousRelease();
		}
	}
	[SupportedOSPlatform("windows6.0.6000")]
	internal static unsafe HRESULT DwmSetWindowAttribute(HWND hwnd, [MarshalAs(UnmanagedType.U4)] DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute)
	{
		HRESULT __result = DwmSetWindowAttributeNative(hwnd, dwAttribute, pvAttribute, cbAttribute);
		return __result;
	}
	[SupportedOSPlatform("windows5.1.2600")]
	internal static Microsoft.Win32.SafeHandles.SafeFileHandle OpenProcess_SafeHandle(PROCESS_ACCESS_RIGHTS dwDesiredAccess, BOOL bInheritHandle, uint dwProcessId)
	{
		HANDLE __result = OpenProcess(dwDesiredAccess, bInheritHandle, dwProcessId);
		return new Microsoft.Win32.SafeHandles.SafeFileHandle((nint)__result, true);
	}
	[SupportedOSPlatform("windows6.0.6000")]
	internal static unsafe BOOL QueryFullProcessImageName(SafeHandle hProcess, PROCESS_NAME_FORMAT dwFlags, Span<char> lpExeName, ref uint lpdwSize)
	{
		bool hProcessAddRef = false;
		try
		{
			fixed (uint* __lpdwSize_OrNull = &lpdwSize)
			{
				fixed (char* __lpExeName_OrNull = &lpExeName.GetPinnableReference())
				{
					HANDLE __hProcess;
					if (hProcess is object)
					{
						hProcess.DangerousAddRef(ref hProcessAddRef);
						__hProcess = (HANDLE)hProcess.DangerousGetHandle();
					}
					else
					{
						throw new global::System.ArgumentNullException(nameof(hProcess));
					}
					BOOL __result = QueryFullProcessImageName(__hProcess, dwFlags, (PWSTR)__lpExeName_OrNull, __lpdwSize_OrNull);
					return __result;
				}
			}
		}
		finally
		{
			if (hProcessAddRef)
				hProcess.DangerousRelease();
		}
	}
	[SupportedOSPlatform("windows5.1.2600")]
	internal static BOOL TerminateProcess(SafeHandle hProcess, uint uExitCode)
	{
		bool hProcessAddRef = false;
		try
		{
			HANDLE __hProcess;
			if (hProcess is object)
			{
				hProcess.DangerousAddRef(ref hProcessAddRef);
				__hProcess = (HANDLE)hProcess.DangerousGetHandle();
			}
			else
			{
				throw new global::System.ArgumentNullException(nameof(hProcess));
			}
			BOOL __result = TerminateProcess(__hProcess, uExitCode);
			return __result;
		}
		finally
		{
			if (hProcessAddRef)
				hProcess.DangerousRelease();
		}
	}
	[SupportedOSPlatform("windows5.1.2600")]
	internal static unsafe WAIT_EVENT WaitForMultipleObjects(ReadOnlySpan<HANDLE> lpHandles, BOOL bWaitAll, uint dwMilliseconds)
	{
		fixed (HANDLE* __lpHandles_OrNull = &lpHandles.GetPinnableReference())
		{
			WAIT_EVENT __result = WaitForMultipleObjects((uint)lpHandles.Length, __lpHandles_OrNull, bWaitAll, dwMilliseconds);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.1.2600")]
	internal static unsafe FreeLibrarySafeHandle ShellExecute(HWND hwnd, string? lpOperation, string lpFile, string? lpParameters, string? lpDirectory, SHOW_WINDOW_CMD nShowCmd)
	{
		fixed (char* __lpDirectory_OrNull = lpDirectory)
		{
			fixed (char* __lpParameters_OrNull = lpParameters)
			{
				fixed (char* __lpFile_OrNull = lpFile)
				{
					fixed (char* __lpOperation_OrNull = lpOperation)
					{
						HINSTANCE __result = ShellExecute(hwnd, (PCWSTR)__lpOperation_OrNull, (PCWSTR)__lpFile_OrNull, (PCWSTR)__lpParameters_OrNull, (PCWSTR)__lpDirectory_OrNull, nShowCmd);
						return new FreeLibrarySafeHandle((nint)__result, true);
					}
				}
			}
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe HWND FindWindow(string? lpClassName, string? lpWindowName)
	{
		fixed (char* __lpWindowName_OrNull = lpWindowName)
		{
			fixed (char* __lpClassName_OrNull = lpClassName)
			{
				HWND __result = FindWindow((PCWSTR)__lpClassName_OrNull, (PCWSTR)__lpWindowName_OrNull);
				return __result;
			}
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe HWND FindWindowEx(HWND hWndParent, HWND hWndChildAfter, string? lpszClass, string? lpszWindow)
	{
		fixed (char* __lpszWindow_OrNull = lpszWindow)
		{
			fixed (char* __lpszClass_OrNull = lpszClass)
			{
				HWND __result = FindWindowEx(hWndParent, hWndChildAfter, (PCWSTR)__lpszClass_OrNull, (PCWSTR)__lpszWindow_OrNull);
				return __result;
			}
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe int GetClassName(HWND hWnd, Span<char> lpClassName)
	{
		fixed (char* __lpClassName_OrNull = &lpClassName.GetPinnableReference())
		{
			int __result = GetClassName(hWnd, (PWSTR)__lpClassName_OrNull, lpClassName.Length);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe BOOL GetClientRect(HWND hWnd, out RECT lpRect)
	{
		fixed (RECT* __lpRect_OrNull = &lpRect)
		{
			BOOL __result = GetClientRect(hWnd, __lpRect_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe BOOL GetCursorPos(out Point lpPoint)
	{
		fixed (Point* __lpPoint_OrNull = &lpPoint)
		{
			BOOL __result = GetCursorPos(__lpPoint_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi)
	{
		fixed (MONITORINFO* __lpmi_OrNull = &lpmi)
		{
			BOOL __result = GetMonitorInfo(hMonitor, __lpmi_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe BOOL GetWindowPlacement(HWND hWnd, ref WINDOWPLACEMENT lpwndpl)
	{
		fixed (WINDOWPLACEMENT* __lpwndpl_OrNull = &lpwndpl)
		{
			BOOL __result = GetWindowPlacement(hWnd, __lpwndpl_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe BOOL GetWindowRect(HWND hWnd, out RECT lpRect)
	{
		fixed (RECT* __lpRect_OrNull = &lpRect)
		{
			BOOL __result = GetWindowRect(hWnd, __lpRect_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe int GetWindowText(HWND hWnd, Span<char> lpString)
	{
		fixed (char* __lpString_OrNull = &lpString.GetPinnableReference())
		{
			int __result = GetWindowText(hWnd, (PWSTR)__lpString_OrNull, lpString.Length);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe uint RegisterWindowMessage(string lpString)
	{
		fixed (char* __lpString_OrNull = lpString)
		{
			uint __result = RegisterWindowMessage((PCWSTR)__lpString_OrNull);
			return __result;
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static UnhookWinEventSafeHandle SetWinEventHook(uint eventMin, uint eventMax, SafeHandle hmodWinEventProc, WINEVENTPROC pfnWinEventProc, uint idProcess, uint idThread, uint dwFlags)
	{
		bool hmodWinEventProcAddRef = false;
		try
		{
			HMODULE __hmodWinEventProc;
			if (hmodWinEventProc is object)
			{
				hmodWinEventProc.DangerousAddRef(ref hmodWinEventProcAddRef);
				__hmodWinEventProc = (HMODULE)hmodWinEventProc.DangerousGetHandle();
			}
			else
			{
				__hmodWinEventProc = (HMODULE)global::System.IntPtr.Zero;
			}
			HWINEVENTHOOK __result = SetWinEventHook(eventMin, eventMax, __hmodWinEventProc, pfnWinEventProc, idProcess, idThread, dwFlags);
			return new UnhookWinEventSafeHandle((nint)__result, true);
		}
		finally
		{
			if (hmodWinEventProcAddRef)
				hmodWinEventProc.DangerousRelease();
		}
	}
	[SupportedOSPlatform("windows5.0")]
	internal static unsafe uint GetWindowThreadProcessId(HWND hWnd, out uint lpdwProcessId)
	{
		fixed (uint* __lpdwProcessId_OrNull = &lpdwProcessId)
		{
			uint __result = GetWindowThreadProcessId(hWnd, __lpdwProcessId_OrNull);
			return __result;
		}
	}
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "SetWindowLongPtrW", ExactSpelling = true, SetLastError = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern nint SetWindowLongPtr(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex, nint dwNewLong);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetDpiForWindow", ExactSpelling = true)]
	[SupportedOSPlatform("windows10.0.14393")]
	internal static extern uint GetDpiForWindow(HWND hwnd);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("COMCTL32.dll", EntryPoint = "SetWindowSubclass", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern BOOL SetWindowSubclass(HWND hWnd, [MarshalAs(UnmanagedType.FunctionPtr)] SUBCLASSPROC pfnSubclass, nuint uIdSubclass, nuint dwRefData);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("COMCTL32.dll", EntryPoint = "DefSubclassProc", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.1.2600")]
	internal static extern LRESULT DefSubclassProc(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("CoreMessaging.dll", EntryPoint = "CreateDispatcherQueueController", ExactSpelling = true)]
	[SupportedOSPlatform("windows10.0.16299")]
	internal static extern unsafe HRESULT CreateDispatcherQueueController(DispatcherQueueOptions options, nint* dispatcherQueueController);
	internal static readonly HWND HWND_TOP = (HWND)0;
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "EnumDisplayMonitors", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern unsafe BOOL EnumDisplayMonitors(HDC hdc, [Optional] RECT* lprcClip, [MarshalAs(UnmanagedType.FunctionPtr)] MONITORENUMPROC lpfnEnum, LPARAM dwData);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "MonitorFromPoint", ExactSpelling = true)]
	[SupportedOSPlatform("windows5.0")]
	internal static extern HMONITOR MonitorFromPoint(Point pt, MONITOR_FROM_FLAGS dwFlags);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("SHCORE.dll", EntryPoint = "GetDpiForMonitor", ExactSpelling = true)]
	[SupportedOSPlatform("windows8.1")]
	internal static extern unsafe HRESULT GetDpiForMonitor(HMONITOR hmonitor, global::Windows.Win32.UI.HiDpi.MONITOR_DPI_TYPE dpiType, uint* dpiX, uint* dpiY);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("CFGMGR32.dll", EntryPoint = "CM_Register_Notification", ExactSpelling = true)]
	[SupportedOSPlatform("windows8.0")]
	internal static extern unsafe global::Windows.Win32.Devices.DeviceAndDriverInstallation.CONFIGRET CM_Register_Notification(global::Windows.Win32.Devices.DeviceAndDriverInstallation.CM_NOTIFY_FILTER* pFilter, [Optional] void* pContext, [MarshalAs(UnmanagedType.FunctionPtr)] global::Windows.Win32.Devices.DeviceAndDriverInstallation.PCM_NOTIFY_CALLBACK pCallback, global::Windows.Win32.Devices.DeviceAndDriverInstallation.HCMNOTIFICATION* pNotifyContext);
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("CFGMGR32.dll", EntryPoint = "CM_Unregister_Notification", ExactSpelling = true)]
	[SupportedOSPlatform("windows8.0")]
	internal static extern global::Windows.Win32.Devices.DeviceAndDriverInstallation.CONFIGRET CM_Unregister_Notification(global::Windows.Win32.Devices.DeviceAndDriverInstallation.HCMNOTIFICATION NotifyContext);
}
