// Stands in for the Windows.Win32.UI.Accessibility types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.Accessibility;

internal readonly partial struct HWINEVENTHOOK
{
	internal readonly nint Value;

	internal HWINEVENTHOOK(nint value) => this.Value = value;

	internal static HWINEVENTHOOK Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HWINEVENTHOOK value) => value.Value;

	public static explicit operator HWINEVENTHOOK(nint value) => new HWINEVENTHOOK(value);
}

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void WINEVENTPROC(HWINEVENTHOOK hWinEventHook, uint @event, HWND hwnd, int idObject, int idChild, uint idEventThread, uint dwmsEventTime);
