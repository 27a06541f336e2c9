// Stands in for the Windows.Win32.Graphics.Dwm types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
namespace Windows.Win32.Graphics.Dwm;

internal enum DWMWINDOWATTRIBUTE
{
	DWMWA_NCRENDERING_POLICY = 2,
	DWMWA_TRANSITIONS_FORCEDISABLED = 3,
	DWMWA_EXTENDED_FRAME_BOUNDS = 9,
	DWMWA_CLOAK = 13,
	DWMWA_CLOAKED = 14,
	DWMWA_USE_IMMERSIVE_DARK_MODE = 20,
	DWMWA_WINDOW_CORNER_PREFERENCE = 33,
	DWMWA_BORDER_COLOR = 34,
	DWMWA_SYSTEMBACKDROP_TYPE = 38,
}
