using System.ComponentModel;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Utility;
using Microsoft.UI.Xaml;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Obrotro.EngineUI.App
{
    /// <summary>
    /// A helper class for managing window z-order and handling activation states.
    /// We must call directly into Win32 these operations because XAML is not well-designed for these use cases, and the only alternative would
    /// be to host additional XAML islands, at the cost of performance and complexity.
    /// </summary>
    internal static class WindowManagerHelper
    {
        /// <summary>
        /// Falls back to 1.0 when the window or its content is not yet attached to a XamlRoot.
        /// </summary>
        public static double GetRasterizationScale(Window window)
        {
            return window?.Content?.XamlRoot?.RasterizationScale ?? 1.0;
        }

        public static void SetWindowZOrder(HWND hWnd, HWND hWndInsertAfter)
        {
            Windows.Win32.PInvoke.SetWindowPos(
                hWnd,
                hWndInsertAfter,
                0,
                0,
                0,
                0,
                SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE | SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOSIZE);
        }

        /// <summary>
        /// Places hWnd directly beneath windowAbove, unless it is already the next window down.
        /// </summary>
        public static void MoveWindowBelow(HWND hWnd, Window windowAbove)
        {
            if (windowAbove is null || hWnd.IsNull)
                return;

            HWND hWndAbove = new(WinUIEx.WindowExtensions.GetWindowHandle(windowAbove));

            HWND nextWindow = Windows.Win32.PInvoke.GetWindow(hWndAbove, Windows.Win32.UI.WindowsAndMessaging.GET_WINDOW_CMD.GW_HWNDNEXT);
            if (nextWindow != hWnd)
            {
                // Inserting after windowAbove itself puts hWnd just under it.
                SetWindowZOrder(hWnd, hWndAbove);
            }
        }

        /// <summary>
        /// Rewrites a pending position (WM_WINDOWPOSCHANGING) so that window lands directly above
        /// hWndReference: after the window now just above the reference, or at the top when there
        /// is none. When window itself is that window, it stays where it is.
        /// </summary>
        public static unsafe void MoveWindowAbove(Window window, HWND hWndReference, WINDOWPOS* windowPos)
        {
            HWND hWnd = new(WinUIEx.WindowExtensions.GetWindowHandle(window));

            HWND insertAfter = Windows.Win32.PInvoke.GetWindow(hWndReference, GET_WINDOW_CMD.GW_HWNDPREV);
            if (insertAfter == hWnd)
                insertAfter = Windows.Win32.PInvoke.GetWindow(hWnd, GET_WINDOW_CMD.GW_HWNDPREV);

            windowPos->hwndInsertAfter = insertAfter.IsNull ? Windows.Win32.PInvoke.HWND_TOP : insertAfter;
            windowPos->flags &= ~SET_WINDOW_POS_FLAGS.SWP_NOZORDER;
        }

        /// <summary>
        /// Not to be confused with WindowsXamlManager.WindowStateChanged.
        /// This event is triggered when clicking on the taskbar, not when closing the program.
        /// It is also unlikely that we'll see WindowActivationState.Deactivated when closing the app,
        /// because the topmost instance of the session activity window may not be in focus anymore.
        /// </summary>
        public static void OnWindowActivated(
            object sender,
            WindowActivatedEventArgs args,
            Action onActivated = null,
            Action onDeactivated = null)
        {
            var windowName = sender?.GetType().Name ?? "window";
            string reason = args.WindowActivationState switch
            {
                WindowActivationState.CodeActivated => "activated through code",
                WindowActivationState.PointerActivated => "activated by pointer interaction",
                WindowActivationState.Deactivated => "deactivated",
                _ => "set to an unknown state"
            };

            TraceModule<MyTraceModuleInstaller>.TraceInformation(new TC(), "The {0} was {1}.", windowName, reason);

            switch (args.WindowActivationState)
            {
                case WindowActivationState.CodeActivated:
                case WindowActivationState.PointerActivated:
                    onActivated?.Invoke();
                    break;

                case WindowActivationState.Deactivated:
                    onDeactivated?.Invoke();
                    break;
            }
        }

        public static void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var sessionViewModel = App.SessionViewModel;
            // Only these three properties affect enabled state. Any other change returns early
            // without touching windows.
            bool isPreferencesChanged = sender == sessionViewModel && e.PropertyName == nameof(SessionViewModel.IsPreferencesDialogActive);
            // The session view model is read from App and dereferenced without a null check, so
            // this must not run before App.SessionViewModel is set.
            bool isMCLChanged = sender == sessionViewModel.MultiMonitorCustomLayout && e.PropertyName == nameof(MultiMonitorCustomLayoutViewModel.IsActive);
            bool isMPNChanged = sender == sessionViewModel.MultiMonitorPopupNotification && e.PropertyName == nameof(MultiMonitorPopupNotificationViewModel.IsActive);
            if (!isMCLChanged && !isMPNChanged && !isPreferencesChanged)
                return;

            if (isPreferencesChanged)
            {
                var action = sessionViewModel.IsPreferencesDialogActive ? WindowMessageType.UI2ENG_PreferencesShown : WindowMessageType.UI2ENG_PreferencesClosed;
                WindowMessageComm.SendMessage(App.SessionWindowHandle, action, 0, 0);
            }

            // The popup notification is disabled while preferences are open. The custom layout is
            // disabled when either of the others is open.
            if (sessionViewModel.MultiMonitorPopupNotification.IsActive)
                sessionViewModel.MultiMonitorPopupNotification.IsEnabled = !sessionViewModel.IsPreferencesDialogActive;

            if (sessionViewModel.MultiMonitorCustomLayout.IsActive)
                sessionViewModel.MultiMonitorCustomLayout.IsEnabled = !sessionViewModel.MultiMonitorPopupNotification.IsActive
                    && !sessionViewModel.IsPreferencesDialogActive;

            // The toolbar's enabled state also drives EnableWindow on the session window. This
            // disables session input while any overlay dialog is active.
            if (App.ToolbarWindow is not null)
            {
                var previousValue = sessionViewModel.Toolbar.IsEnabled;
                bool resetValue = false;
                try
                {
                    sessionViewModel.Toolbar.IsEnabled = !sessionViewModel.MultiMonitorCustomLayout.IsActive
                        && !sessionViewModel.MultiMonitorPopupNotification.IsActive
                        && !sessionViewModel.IsPreferencesDialogActive;
                }
                catch (Exception ex)
                {
                    // If the setter throws, the earlier toolbar value is what the session window
                    // is set to in the finally block.
                    TraceModule<MyTraceModuleInstaller>.TraceError(new TC(), "Caught exception using fallback value of session.Toolbar.IsEnabled = {0}. Exception: {1}", previousValue, ex.ToString());
                    resetValue = true;
                }
                finally
                {
                    // Always ensure the session window is enabled or disabled as the reset value
                    Windows.Win32.PInvoke.EnableWindow(App.SessionWindowHandle, resetValue ? previousValue : sessionViewModel.Toolbar.IsEnabled);
                }
            }
        }
    }
}
