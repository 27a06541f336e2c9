using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.HiDpi;

namespace Obrotro.Utility
{
    /// <summary>
    /// Reads the monitors of the desktop through Win32. All rectangles are in virtual-screen
    /// coordinates (physical pixels).
    /// </summary>
    static class DisplayHelper
    {
        /// <summary>
        /// Number of monitors currently attached to the desktop.
        /// </summary>
        public static int GetDisplayCount()
        {
            return GetDisplayLayout().Count;
        }

        /// <summary>
        /// All monitors in enumeration order, numbered from 1.
        /// </summary>
        public static unsafe IReadOnlyList<DisplayInfo> GetDisplayLayout()
        {
            var displays = new List<DisplayInfo>();
            MONITORENUMPROC enumProc = (HMONITOR hMonitor, HDC hdc, RECT* lprcMonitor, LPARAM dwData) =>
            {
                displays.Add(new DisplayInfo { Id = displays.Count + 1, Bounds = GetMonitorBounds(hMonitor) });
                return true;
            };
            PInvoke.EnumDisplayMonitors(HDC.Null, null, enumProc, 0);
            return displays;
        }

        /// <summary>
        /// Bounds of the monitor that contains the point; false when no monitor contains it.
        /// </summary>
        public static bool GetDisplayRectFromPoint(int x, int y, out Rectangle displayRect)
        {
            HMONITOR hMonitor = PInvoke.MonitorFromPoint(new Point(x, y), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);
            displayRect = hMonitor.IsNull ? Rectangle.Empty : GetMonitorBounds(hMonitor);
            return !hMonitor.IsNull;
        }

        /// <summary>
        /// The monitors the session rectangle covers: those whose centre lies inside it, so a
        /// session window that overhangs a monitor edge by its frame does not take in the
        /// neighbouring monitor.
        /// </summary>
        public static IReadOnlyList<DisplayInfo> GetDisplaysForSessionRectangle(Rectangle sessionRect)
        {
            return GetDisplayLayout()
                .Where(display => sessionRect.Contains(display.Bounds.X + display.Bounds.Width / 2, display.Bounds.Y + display.Bounds.Height / 2))
                .ToList();
        }

        /// <summary>
        /// Scale factor (effective DPI / 96) of the monitor nearest to the point; 1.0 when the DPI
        /// cannot be read.
        /// </summary>
        public static unsafe float GetDpiScaleForMonitorWithPoint(int x, int y)
        {
            HMONITOR hMonitor = PInvoke.MonitorFromPoint(new Point(x, y), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);
            uint dpiX, dpiY;
            HRESULT hr = PInvoke.GetDpiForMonitor(hMonitor, MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, &dpiX, &dpiY);
            return hr.Succeeded ? dpiX / 96.0f : 1.0f;
        }

        private static Rectangle GetMonitorBounds(HMONITOR hMonitor)
        {
            var info = new MONITORINFO { cbSize = (uint)Marshal.SizeOf<MONITORINFO>() };
            PInvoke.GetMonitorInfo(hMonitor, ref info);
            return Rectangle.FromLTRB(info.rcMonitor.left, info.rcMonitor.top, info.rcMonitor.right, info.rcMonitor.bottom);
        }
    }
}
