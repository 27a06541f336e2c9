using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.UI.Accessibility;
using Windows.Win32.Foundation;

namespace Obrotro.EngineUI.App
{
    /// <summary>
    /// Owns two out-of-context WinEvent hooks for foreground changes and reorders, both routed to
    /// one callback.
    /// </summary>
    internal class WinEventHookHandler : IDisposable
    {
        public WinEventHookHandler(WINEVENTPROC eventProc)
        {
            _eventProc = eventProc;
            // The delegate is pinned with a GCHandle so it stays alive while native code can still
            // call it.
            _gchProcDelegate = GCHandle.Alloc(_eventProc);
            _hookForeground = PInvoke.SetWinEventHook(PInvoke.EVENT_SYSTEM_FOREGROUND, PInvoke.EVENT_SYSTEM_FOREGROUND, HMODULE.Null, _eventProc, 0, 0, PInvoke.WINEVENT_OUTOFCONTEXT);
            // Process and thread ids of 0 hook events from all processes and threads.
            _hookReorder = PInvoke.SetWinEventHook(PInvoke.EVENT_OBJECT_REORDER, PInvoke.EVENT_OBJECT_REORDER, HMODULE.Null, _eventProc, 0, 0, PInvoke.WINEVENT_OUTOFCONTEXT);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes Dispose idempotent. The hooks are unhooked before the delegate
            // handle is freed, so no callback arrives for a collected delegate. Only the thread
            // that set the hooks can unhook them, so the finalizer leaves both, and the delegate
            // they call, in place.
            if (!_disposed && disposing)
            {
                PInvoke.UnhookWinEvent(_hookForeground);
                _hookForeground = HWINEVENTHOOK.Null;
                PInvoke.UnhookWinEvent(_hookReorder);
                _hookReorder = HWINEVENTHOOK.Null;
                _gchProcDelegate.Free();
                _disposed = true;
            }
        }

        ~WinEventHookHandler()
        {
            Dispose(disposing: false);
        }

        private bool _disposed;
        private WINEVENTPROC _eventProc;
        private GCHandle _gchProcDelegate;
        private HWINEVENTHOOK _hookForeground;
        private HWINEVENTHOOK _hookReorder;
    }

    internal class ZOrderChangedEventArgs : EventArgs
    {
        public ZOrderChangedEventArgs() { }
        public ZOrderChangedEventArgs(nint windowAboveHandle)
        {
            WindowAboveHandle = windowAboveHandle;
        }
        /// <summary>
        /// Raw handle of the window now directly above, when one is given.
        /// </summary>
        public nint WindowAboveHandle { get; init; }
    }
}
