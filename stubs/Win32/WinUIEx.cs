// Stands in for the Windows.Win32 interop types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs for
// the functions the WinUIEx stand-in (stubs/WinUIEx.cs) calls: SetWindowSubclass and
// CreateDispatcherQueueController.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.Shell
{
	[UnmanagedFunctionPointer(CallingConvention.Winapi)]
	internal delegate LRESULT SUBCLASSPROC(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam, nuint uIdSubclass, nuint dwRefData);
}

namespace Windows.Win32.System.WinRT
{
	internal partial struct DispatcherQueueOptions
	{
		internal uint dwSize;
		internal DISPATCHERQUEUE_THREAD_TYPE threadType;
		internal DISPATCHERQUEUE_THREAD_APARTMENTTYPE apartmentType;
	}

	internal enum DISPATCHERQUEUE_THREAD_TYPE
	{
		DQTYPE_THREAD_CURRENT = 2,
	}

	internal enum DISPATCHERQUEUE_THREAD_APARTMENTTYPE
	{
		DQTAT_COM_NONE = 0,
	}
}
