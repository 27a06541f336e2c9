// Stands in for the Windows.Win32.System.Threading types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
using System;

namespace Windows.Win32.System.Threading;

[Flags]
internal enum PROCESS_ACCESS_RIGHTS : uint
{
	PROCESS_TERMINATE = 0x00000001,
	PROCESS_QUERY_INFORMATION = 0x00000400,
	PROCESS_QUERY_LIMITED_INFORMATION = 0x00001000,
	PROCESS_SYNCHRONIZE = 0x00100000,
}

internal enum PROCESS_NAME_FORMAT : uint
{
	PROCESS_NAME_WIN32 = 0U,
	PROCESS_NAME_NATIVE = 1U,
}

internal enum WAIT_EVENT : uint
{
	WAIT_OBJECT_0 = 0x00000000,
	WAIT_ABANDONED = 0x00000080,
	WAIT_IO_COMPLETION = 0x000000C0,
	WAIT_TIMEOUT = 0x00000102,
	WAIT_FAILED = 0xFFFFFFFF,
}
