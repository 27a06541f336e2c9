// Stands in for the Windows.Win32.System.Registry types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
using System;

namespace Windows.Win32.System.Registry;

internal readonly partial struct HKEY
{
	internal readonly nint Value;

	internal HKEY(nint value) => this.Value = value;

	internal static HKEY Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HKEY value) => value.Value;

	public static explicit operator HKEY(nint value) => new HKEY(value);
}

[Flags]
internal enum REG_NOTIFY_FILTER : uint
{
	REG_NOTIFY_CHANGE_NAME = 0x00000001,
	REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002,
	REG_NOTIFY_CHANGE_LAST_SET = 0x00000004,
	REG_NOTIFY_CHANGE_SECURITY = 0x00000008,
	REG_NOTIFY_THREAD_AGNOSTIC = 0x10000000,
}
