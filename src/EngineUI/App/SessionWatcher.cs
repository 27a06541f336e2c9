/*
 * Tracks which top-level windows belong to running viewer sessions and raises SessionListChanged
 * when that set changes. Each poll, run either by the static constructor's background loop or by
 * Reset, enumerates windows into _NewSessions and diffs them against CurrentSessions. That list is
 * replaced only if something was added or removed. _Lock keeps a poll and Reset from running at
 * once, and the event fires on whichever thread ran the poll while the lock is held.
 */
namespace Obrotro.EngineUI.App;

internal struct SessionWatcherItem : IEquatable<SessionWatcherItem>
{
    public uint ProcessId;
    public nint WindowHandle;
    public string? SessionTitle;

    /// <summary>
    /// Identity is process id plus window handle; the title is ignored, so a retitled window is not
    /// reported as a change.
    /// </summary>
    public bool Equals(SessionWatcherItem other)
    {
        return ProcessId == other.ProcessId && WindowHandle == other.WindowHandle;
    }

    public override bool Equals(Object? obj)
    {
        return obj is SessionWatcherItem sessionWatcherItem && Equals(sessionWatcherItem);
    }

    public override int GetHashCode()
    {
        // Hashing the handle alone is consistent with Equals, since equal items share a handle.
        return (int)WindowHandle;
    }

    public override string ToString()
    {
        return $"{SessionTitle} (PID: {ProcessId}, Handle: {WindowHandle})";
    }
}

internal static class SessionWatcher
{
    public static event EventHandler? SessionListChanged;
    
    private static readonly object _Lock = new ();
    
    private static List<SessionWatcherItem> _NewSessions = new ();
    /// <summary>
    /// Replaced with a new list on change rather than edited in place; Reset swaps in an empty one.
    /// </summary>
    public static List<SessionWatcherItem> CurrentSessions = new ();
    
    private static bool _Enabled = true;

    /// <summary>
    /// Polls every 5 seconds on a background loop started when the class is first used. Stop
    /// pauses the polling until the next Reset.
    /// </summary>
    static SessionWatcher()
    {
        Log.TraceInformation("Starting session watcher.");
        
        var thread = new Thread(() =>
        {
            Log.TraceVerbose("Started checking for new sessions.");

            do
            {
                // TryEnter does not wait: if Reset holds the lock, this tick is skipped and
                // polling resumes at the next one.
                if (_Enabled && Monitor.TryEnter(_Lock))
                {
                    try
                    {
                        UpdateSessionList();
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the loop keeps polling.
                        Log.TraceError("Error while checking for new sessions: {0}", e);
                    }
                    finally
                    {
                        Monitor.Exit(_Lock);
                    }
                }

                Thread.Sleep(TimeSpan.FromSeconds(5));
            } while (true);
        });
        
        // A background thread does not keep the process alive at exit.
        thread.IsBackground = true;
        thread.Start();
    }
    
    public static void Stop()
    {
        Log.TraceInformation("Stopping session watcher.");
        
        // The flag is not set under the lock, so a poll already under way still finishes.
        _Enabled = false;
    }

    /// <summary>
    /// Starting from an empty list makes every open viewer window count as newly added and raises
    /// the change event. A stopped watcher polls again from here on.
    /// </summary>
    public static void Reset()
    {
        Monitor.Enter(_Lock);
        try
        {
            _Enabled = true;
            CurrentSessions = new();
            UpdateSessionList();
        }
        finally
        {
            Monitor.Exit(_Lock);
        }
    }
    
    /// <summary>
    /// For example, CurrentSessions {A, B} and windows found {B, C} give A removed and C added,
    /// with a new list {B, C}. Kept items come first in their old order, followed by new ones, and
    /// kept items keep their old title. One event is raised for the whole poll.
    /// </summary>
    private static void UpdateSessionList()
    {
        _NewSessions.Clear();
        _ = Windows.Win32.PInvoke.EnumWindows(EnumWindowsProc, 0);

        var listChanged = false;

        List<SessionWatcherItem> updatedSessionList = new();
        foreach (var oldSession in CurrentSessions)
        {
            if (_NewSessions.Any(newSession => oldSession.Equals(newSession)))
            {
                updatedSessionList.Add(oldSession);
                continue;
            }

            listChanged = true;
            Log.TraceInformation("Session removed: {0}", oldSession);
        }

        foreach (var newSession in _NewSessions)
        {
            if (CurrentSessions.Any(oldSession => oldSession.Equals(newSession)))
            {
                continue;
            }

            updatedSessionList.Add(newSession);
            listChanged = true;
            Log.TraceInformation("Session added: {0}", newSession);
        }

        if (listChanged)
        {
            CurrentSessions = updatedSessionList;
            SessionListChanged?.Invoke(null, EventArgs.Empty);
        }
    }

    private static unsafe Windows.Win32.Foundation.BOOL EnumWindowsProc(Windows.Win32.Foundation.HWND hWindow,
        Windows.Win32.Foundation.LPARAM lParam)
    {
        // Buffer size in characters, passed by address so the query can write back the length it
        // used.
        uint MAX_PATH = 1024;

        int windowTextLength = Windows.Win32.PInvoke.GetWindowTextLength(hWindow) + 1; //? +1=terminating null character
        string windowText;
        fixed (char* pWindowText = new char[windowTextLength])
        {
            _ = Windows.Win32.PInvoke.GetWindowText(hWindow, (Windows.Win32.Foundation.PWSTR)pWindowText, windowTextLength);
            windowText = ((Windows.Win32.Foundation.PWSTR)pWindowText).ToString();
        }

        if (!windowText.EndsWith(" - Desktop Viewer", StringComparison.Ordinal))
        {
            // Returning true continues the enumeration with the next window.
            return true;
        }

        uint processId;
        _ = Windows.Win32.PInvoke.GetWindowThreadProcessId(hWindow, out processId);

        var handle = Windows.Win32.PInvoke.OpenProcess(
            Windows.Win32.System.Threading.PROCESS_ACCESS_RIGHTS.PROCESS_QUERY_LIMITED_INFORMATION, false, processId);

        string processName;
        fixed (char* pProcessName = new char[ MAX_PATH ])
        {
            _ = Windows.Win32.PInvoke.QueryFullProcessImageName(handle,
                Windows.Win32.System.Threading.PROCESS_NAME_FORMAT.PROCESS_NAME_WIN32, (Windows.Win32.Foundation.PWSTR)pProcessName, &MAX_PATH);
            processName = ((Windows.Win32.Foundation.PWSTR)pProcessName).ToString();
        }
        
        Windows.Win32.PInvoke.CloseHandle(handle);

        // The process image path is matched case-insensitively against the two viewer executables.
        if (processName.EndsWith("Obrotro.DesktopViewer.App.exe", StringComparison.InvariantCultureIgnoreCase) ||
            processName.EndsWith("CDViewer.exe", StringComparison.InvariantCultureIgnoreCase))
        {
            var index = windowText.LastIndexOf(" - Desktop Viewer", StringComparison.Ordinal);
            // index > 0 leaves a title that is only the suffix unchanged; otherwise "Work PC"
            // followed by the suffix is stored as "Work PC".
            if (index > 0)
            {
                windowText = windowText.Substring(0, index);
            }
            
            _NewSessions.Add(new SessionWatcherItem{ProcessId = processId, WindowHandle = hWindow.Value, SessionTitle = windowText});
        }

        return true;
    }
}
