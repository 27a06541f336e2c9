// Stands in for the Windows.Win32.Graphics.Gdi types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi;

internal readonly partial struct HMONITOR
{
	internal readonly nint Value;

	internal HMONITOR(nint value) => this.Value = value;

	internal static HMONITOR Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HMONITOR value) => value.Value;

	public static explicit operator HMONITOR(nint value) => new HMONITOR(value);
}

internal partial struct MONITORINFO
{
	internal uint cbSize;
	internal RECT rcMonitor;
	internal RECT rcWork;
	internal uint dwFlags;
}
