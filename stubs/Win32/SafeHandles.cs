// Stands in for the SafeHandle classes that the CsWin32 source generator (Microsoft.Windows.CsWin32, not served
// here) generates beside src/Windows/Win32/PInvoke.cs for the functions that release a handle.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Accessibility;

namespace Windows.Win32;

/// <summary>Owns a module handle and frees it with FreeLibrary.</summary>
internal class FreeLibrarySafeHandle : SafeHandle
{
	internal FreeLibrarySafeHandle(nint preexistingHandle, bool ownsHandle = true)
		: base(default, ownsHandle)
	{
		this.SetHandle(preexistingHandle);
	}

	public override bool IsInvalid => this.handle == default;

	protected override bool ReleaseHandle() => PInvoke.FreeLibrary((HMODULE)this.handle);
}

/// <summary>Owns a WinEvent hook and removes it with UnhookWinEvent.</summary>
internal class UnhookWinEventSafeHandle : SafeHandle
{
	internal UnhookWinEventSafeHandle(nint preexistingHandle, bool ownsHandle = true)
		: base(default, ownsHandle)
	{
		this.SetHandle(preexistingHandle);
	}

	public override bool IsInvalid => this.handle == default;

	protected override bool ReleaseHandle() => PInvoke.UnhookWinEvent((HWINEVENTHOOK)this.handle);
}
