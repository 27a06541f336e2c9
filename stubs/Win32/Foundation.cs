// Stands in for the Windows.Win32.Foundation types that the CsWin32 source generator (Microsoft.Windows.CsWin32,
// not served here) generates beside src/Windows/Win32/PInvoke.cs. Only the members the project uses.
using System;

namespace Windows.Win32.Foundation;

internal readonly partial struct HWND : IEquatable<HWND>
{
	internal readonly nint Value;

	internal HWND(nint value) => this.Value = value;

	internal static HWND Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HWND value) => value.Value;

	public static explicit operator HWND(nint value) => new HWND(value);

	public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

	public static bool operator !=(HWND left, HWND right) => !(left == right);

	public bool Equals(HWND other) => this.Value == other.Value;

	public override bool Equals(object obj) => obj is HWND other && this.Equals(other);

	public override int GetHashCode() => this.Value.GetHashCode();
}

internal readonly partial struct BOOL
{
	internal readonly int Value;

	internal BOOL(int value) => this.Value = value;

	internal BOOL(bool value) => this.Value = value ? 1 : 0;

	public static implicit operator bool(BOOL value) => value.Value != 0;

	public static implicit operator BOOL(bool value) => new BOOL(value);

	public static explicit operator BOOL(int value) => new BOOL(value);
}

internal readonly partial struct HANDLE : IEquatable<HANDLE>
{
	internal readonly nint Value;

	internal HANDLE(nint value) => this.Value = value;

	internal static HANDLE Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HANDLE value) => value.Value;

	public static explicit operator HANDLE(nint value) => new HANDLE(value);

	public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

	public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

	public bool Equals(HANDLE other) => this.Value == other.Value;

	public override bool Equals(object obj) => obj is HANDLE other && this.Equals(other);

	public override int GetHashCode() => this.Value.GetHashCode();
}

internal readonly partial struct HINSTANCE
{
	internal readonly nint Value;

	internal HINSTANCE(nint value) => this.Value = value;

	public static implicit operator nint(HINSTANCE value) => value.Value;

	public static explicit operator HINSTANCE(nint value) => new HINSTANCE(value);
}

internal readonly partial struct HMODULE
{
	internal readonly nint Value;

	internal HMODULE(nint value) => this.Value = value;

	internal static HMODULE Null => default;

	internal bool IsNull => this.Value == default;

	public static implicit operator nint(HMODULE value) => value.Value;

	public static explicit operator HMODULE(nint value) => new HMODULE(value);
}

internal readonly partial struct HRESULT
{
	internal readonly int Value;

	internal HRESULT(int value) => this.Value = value;

	internal bool Succeeded => this.Value >= 0;

	internal bool Failed => this.Value < 0;

	/// <summary>
	/// The generated HRESULT also has ThrowOnFailure; this stub does not, so callers can only test
	/// Succeeded or Failed.
	/// </summary>
	public static implicit operator int(HRESULT value) => value.Value;
}

internal readonly partial struct LPARAM
{
	internal readonly nint Value;

	internal LPARAM(nint value) => this.Value = value;

	public static implicit operator nint(LPARAM value) => value.Value;

	public static implicit operator LPARAM(nint value) => new LPARAM(value);
}

internal readonly partial struct WPARAM
{
	internal readonly nuint Value;

	internal WPARAM(nuint value) => this.Value = value;

	public static implicit operator nuint(WPARAM value) => value.Value;

	public static implicit operator WPARAM(nuint value) => new WPARAM(value);
}

internal readonly partial struct LRESULT
{
	internal readonly nint Value;

	internal LRESULT(nint value) => this.Value = value;

	public static implicit operator nint(LRESULT value) => value.Value;

	public static explicit operator LRESULT(nint value) => new LRESULT(value);
}

/// <summary>A pointer to a constant, null-terminated string of 16-bit Unicode characters.</summary>
internal readonly unsafe partial struct PCWSTR
{
	internal readonly char* Value;

	internal PCWSTR(char* value) => this.Value = value;

	public static explicit operator PCWSTR(char* value) => new PCWSTR(value);

	public static implicit operator char*(PCWSTR value) => value.Value;

	public override string ToString() => this.Value is null ? null : new string(this.Value);
}

/// <summary>A pointer to a null-terminated string of 16-bit Unicode characters.</summary>
internal readonly unsafe partial struct PWSTR
{
	internal readonly char* Value;

	internal PWSTR(char* value) => this.Value = value;

	public static explicit operator PWSTR(char* value) => new PWSTR(value);

	public static implicit operator char*(PWSTR value) => value.Value;

	public override string ToString() => this.Value is null ? null : new string(this.Value);
}

internal partial struct RECT
{
	internal int left;
	internal int top;
	internal int right;
	internal int bottom;
}

/// <summary>
/// Only ERROR_SUCCESS is named in this stub, while the generated enum names the other Win32 error
/// codes as well; any other code still fits in the uint and reaches callers as an unnamed value.
/// </summary>
internal enum WIN32_ERROR : uint
{
	ERROR_SUCCESS = 0U,
}
