using Microsoft.UI.Xaml;
using Obrotro.DesktopViewer.Utilities;
using Obrotro.Settings.Library;
using Obrotro.Utility;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;
using WinUIEx;

namespace Obrotro.EngineUI.App;

/// <summary>
/// A window that is never shown: the engine posts its registered ENG2UI_* messages (see
/// <see cref="WindowMessageComm"/>) and WM_CLOSE to it, and they are applied to
/// <see cref="App.SessionViewModel"/> on the UI thread. Its handle goes to the session window as
/// UI2ENG_Started's wParam.
/// </summary>
internal sealed class CommWindow : Window
{
    private readonly Dictionary<uint, WindowMessageType> _messages = WindowMessageComm.RegisteredMessages.ToDictionary(item => item.Value, item => item.Key);

    // Held here so the delegate lives as long as the subclass that calls it.
    private readonly SUBCLASSPROC _subclassProc;

    public CommWindow()
    {
        _subclassProc = SubclassProc;
        PInvoke.SetWindowSubclass(new HWND(Handle), _subclassProc, 0, 0);
    }

    public nint Handle => this.GetWindowHandle();

    public void Destroy()
    {
        // Closing is queued on the dispatcher, so Destroy may be called from any thread.
        DispatcherQueue.TryEnqueue(Close);
    }

    private LRESULT SubclassProc(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam, nuint uIdSubclass, nuint dwRefData)
    {
        // WM_CLOSE ends the whole process, not only this window.
        if (uMsg == PInvoke.WM_CLOSE)
        {
            Log.TraceInformation("The session window closed the comm window.");
            App.Shutdown();
            return default;
        }

        if (!_messages.TryGetValue(uMsg, out WindowMessageType message))
            return PInvoke.DefSubclassProc(hWnd, uMsg, wParam, lParam);

        Log.TraceInformation("Received message: [Message: {0}({1}), wParam: {2}, lParam: {3}]", message, uMsg, wParam.Value, lParam.Value);
        OnMessage(message, wParam, lParam);
        return default;
    }

    private static void OnMessage(WindowMessageType message, nuint wParam, nint lParam)
    {
        SessionViewModel session = App.SessionViewModel;
        switch (message)
        {
            case WindowMessageType.ENG2UI_Started:
                // The engine (re)started after this window: tell it again where to post.
                WindowMessageComm.PostMessage(App.SessionWindowHandle, WindowMessageType.UI2ENG_Started, (nuint)App.CommWindow.Handle, 0);
                break;
            case WindowMessageType.ENG2UI_SessionShown:
                session.Show();
                break;
            case WindowMessageType.ENG2UI_SessionHidden:
                session.Hide();
                break;
            case WindowMessageType.ENG2UI_SessionMoved:
                // Signed: a display left of or above the primary one has negative coordinates.
                session.Move((int)wParam, (int)lParam);
                break;
            case WindowMessageType.ENG2UI_SessionResized:
                session.Resize((int)wParam, (int)lParam);
                break;
            case WindowMessageType.ENG2UI_ResizingEnabled:
                session.IsResizingEnabled = true;
                break;
            case WindowMessageType.ENG2UI_ResizingDisabled:
                session.IsResizingEnabled = false;
                break;
            case WindowMessageType.ENG2UI_ShowConnectionDetailsRequested:
                App.ToolbarWindow?.ClickConnectionStrengthButton();
                break;
            case WindowMessageType.ENG2UI_DisplayChanged:
                session.OnDisplayChanged(new DisplayChangedEventArgs((int)wParam, (int)lParam));
                break;
            case WindowMessageType.ENG2UI_StartAccessibility:
                App.ToolbarWindow?.Activate();
                break;
            case WindowMessageType.ENG2UI_ZOrderChanged:
                session.OnZOrderChanged(new ZOrderChangedEventArgs((nint)wParam));
                break;
            case WindowMessageType.ENG2UI_InitDesktopMode:
                SetDesktopMode(session, (DesktopMode)(int)wParam);
                break;
            case WindowMessageType.ENG2UI_BeginDesktopModeChange:
                // The toolbar keeps its place in the old mode and stays put while the session changes.
                session.Toolbar.SaveState(session.DesktopMode);
                session.Toolbar.AllowMoving = false;
                break;
            case WindowMessageType.ENG2UI_EndDesktopModeChange:
                DesktopMode mode = (DesktopMode)(int)wParam;
                SetDesktopMode(session, mode);
                session.Toolbar.AllowMoving = true;
                session.Toolbar.RestoreFullState(mode);
                session.Toolbar.MoveWithoutCorrection(session.Toolbar.X, session.Toolbar.Y);
                session.Toolbar.SnapToClosestEdge();
                break;
            case WindowMessageType.ENG2UI_EnableAppProtection:
                AppProtection.Enable();
                break;
        }
    }

    /// <summary>
    /// The settings take the mode first, so their DesktopModeChanged handler still sees the old
    /// mode on the view model.
    /// </summary>
    private static void SetDesktopMode(SessionViewModel session, DesktopMode mode)
    {
        if (App.DesktopSettings != null)
        {
            App.DesktopSettings.DesktopMode = mode;
        }
        session.DesktopMode = mode;
    }
}
