// Stands in for the Windows.Win32.UI.Input.KeyboardAndMouse types that the CsWin32 source generator
// (Microsoft.Windows.CsWin32, not served here) generates beside src/Windows/Win32/PInvoke.cs.
namespace Windows.Win32.UI.Input.KeyboardAndMouse;

internal enum MAP_VIRTUAL_KEY_TYPE : uint
{
	MAPVK_VK_TO_VSC = 0U,
	MAPVK_VSC_TO_VK = 1U,
	MAPVK_VK_TO_CHAR = 2U,
	MAPVK_VSC_TO_VK_EX = 3U,
	MAPVK_VK_TO_VSC_EX = 4U,
}
