/*
 * Adjusts and queries the z-order of top-level windows through Win32 calls. MoveInFront places one
 * window directly above another. GetHighestWindowInFrontRelatedTo collects every descendant of a
 * session window and the processes that own them. It then walks top-level windows from the top and
 * returns the first one from those processes found above a lower-bound window. Managed state
 * reaches the enumeration callbacks through GCHandles and a stack struct passed as LPARAM.
 */
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Obrotro.EngineUI.App
{
    internal static class WindowExtensions
    {
        public static void MoveInFront(this HWND windowToMove, HWND targetWindow)
        {
            if (windowToMove.IsNull || targetWindow.IsNull)
                return;

            // GW_HWNDPREV gives the window just above target, so inserting after it puts
            // windowToMove directly above target; when target is topmost this is null, which
            // SetWindowPos treats as the top.
            var previousWindow = PInvoke.GetWindow(targetWindow, Windows.Win32.UI.WindowsAndMessaging.GET_WINDOW_CMD.GW_HWNDPREV);
            if (previousWindow == windowToMove)
                return;

            // Only the z-order changes: the window is not activated and the zero position and size
            // are ignored.
            var flags = Windows.Win32.UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE |
                        Windows.Win32.UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS.SWP_NOMOVE |
                        Windows.Win32.UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS.SWP_NOSIZE;

            PInvoke.SetWindowPos(windowToMove, previousWindow, 0, 0, 0, 0, flags);
        }

        public static HWND GetHighestWindowInFrontRelatedTo(this HWND lowerBound, HWND sessionWindow)
        {
            if (lowerBound.IsNull)
                return HWND.Null;
            if (sessionWindow.IsNull)
                return HWND.Null;

            // EnumChildWindows also visits children of children, so this holds every descendant.
            var windows = FindDescendants(sessionWindow);
            if (windows.Count == 0)
                return HWND.Null;
            var processList = FindOwnerForWindows(windows);
            if (processList.Count == 0)
                return HWND.Null;
            return FindHighestTopLevelWindowOfProcess(lowerBound, processList);
        }

        private static List<HWND> FindDescendants(this HWND window)
        {
            var windows = new List<HWND>();
            // The GCHandle lets the callback recover the list from the LPARAM; freeing it right
            // after is fine because the enumeration finishes before the call returns.
            GCHandle gch = GCHandle.Alloc(windows);
            _ = PInvoke.EnumChildWindows(window, FindDescendants_WNDENUMPROC, (IntPtr)gch);
            gch.Free();
            return windows;
        }

        private static BOOL FindDescendants_WNDENUMPROC(HWND child, LPARAM lparam)
        {
            if (lparam.Value == IntPtr.Zero)
                return false;

            var gch = (GCHandle)lparam.Value;
            if (gch.Target is null)
                return false;

            var windows = (List<HWND>)gch.Target;
            windows.Add(child);
            return true;
        }

        private static unsafe HashSet<uint> FindOwnerForWindows(List<HWND> windows)
        {
            HashSet<uint> processes = [];
            foreach (var win in windows)
            {
                _ = PInvoke.GetWindowThreadProcessId(win, out var processId);
                // A zero process ID is skipped, and the set drops duplicates.
                if (processId != 0U)
                    _ = processes.Add(processId);
            }
            return processes;
        }

        private static unsafe HWND FindHighestTopLevelWindowOfProcess(this HWND lowerBound, HashSet<uint> processList)
        {
            GCHandle gchProcesses = GCHandle.Alloc(processList);
            FindHighestTopLevelWindowOfProcess_Params windowParams = new()
            {
                lowerBound = lowerBound,
                processes = GCHandle.ToIntPtr(gchProcesses)
            };
            // The params struct stays on this stack frame, and its address stays valid because
            // every callback runs before EnumWindows returns.
            _ = PInvoke.EnumWindows(FindHighestTopLevelWindowOfProcess_EnumWindowsProc, (IntPtr)(&windowParams));
            gchProcesses.Free();
            return windowParams.topWindow;
        }

        private struct FindHighestTopLevelWindowOfProcess_Params
        {
            public nint processes;
            public HWND topWindow;
            public HWND lowerBound;
        }

        private static unsafe BOOL FindHighestTopLevelWindowOfProcess_EnumWindowsProc(HWND hWindow, LPARAM lParam)
        {
            if (lParam.Value == IntPtr.Zero)
                return false;

            FindHighestTopLevelWindowOfProcess_Params* windowParams = (FindHighestTopLevelWindowOfProcess_Params*)lParam.Value;
            // EnumWindows walks from the top of the z-order down, so reaching lowerBound ends the
            // search, leaving topWindow null if nothing matched.
            if (hWindow == windowParams->lowerBound)
                return false;

            var gch = (GCHandle)windowParams->processes;
            if (gch.Target is null)
                return false;

            var processList = (HashSet<uint>)gch.Target;
            _ = PInvoke.GetWindowThreadProcessId(hWindow, out var processId);
            if (!processList.Contains(processId))
                return true;

            // Windows whose class name cannot be read, or that have the class name checked below,
            // are passed over.
            Span<char> tooltipClassBuff = stackalloc char[256];
            int result = PInvoke.GetClassName(hWindow, tooltipClassBuff);
            if (result == 0)
                return true;
            string className = new(tooltipClassBuff[..result]);
            if (className.Equals("internalClass", StringComparison.Ordinal))
                return true;

            // The first match is the highest one, and returning false stops the walk. Example:
            // with z-order A, B, lowerBound, where only B belongs to a listed process, the result
            // is B.
            windowParams->topWindow = hWindow;
            return false;
        }
    }
}
