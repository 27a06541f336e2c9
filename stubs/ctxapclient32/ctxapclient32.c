/*
 * Stand-in for ctxapclient32.dll, the app-protection client that
 * src/DesktopViewer/Utilities/AppProtection.cs calls by ordinal (cdecl, BOOL in and out):
 *   #13 EPDisableScreenshots: excludes this process's top-level windows from screen capture
 *       (SetWindowDisplayAffinity WDA_EXCLUDEFROMCAPTURE); TRUE if it did so for at least one window.
 *       Windows created afterwards are not covered.
 *   #2  EpEnable (anti-keylogging): nothing to switch on in this stand-in; reports success.
 */
#define WIN32_LEAN_AND_MEAN
#include <windows.h>

#ifndef WDA_EXCLUDEFROMCAPTURE
#define WDA_EXCLUDEFROMCAPTURE 0x00000011
#endif

static BOOL CALLBACK ExcludeFromCapture(HWND hwnd, LPARAM excluded)
{
    DWORD processId = 0;
    GetWindowThreadProcessId(hwnd, &processId);
    if (processId == GetCurrentProcessId() && SetWindowDisplayAffinity(hwnd, WDA_EXCLUDEFROMCAPTURE))
        ++*(int *)excluded;
    return TRUE;
}

BOOL __cdecl EPDisableScreenshots(BOOL disableScreenshots, BOOL disableSnapshots)
{
    int excluded = 0;
    if (!disableScreenshots && !disableSnapshots)
        return TRUE;
    EnumWindows(ExcludeFromCapture, (LPARAM)&excluded);
    return excluded > 0;
}

BOOL __cdecl EpEnable(BOOL enableAntiKeyLogging)
{
    (void)enableAntiKeyLogging;
    return TRUE;
}
