// Stands in for the WinUIEx NuGet package (not served here): the few members of WinUIEx and
// WinUIEx.Messaging the app uses, doing their work through AppWindow and Win32.
// Sizes (Width, Height, MinWidth, MinHeight, MoveAndResize's width and height) are in
// device-independent pixels, scaled by the window's DPI; positions (Move, MoveAndResize's x and y)
// are in device pixels, as the callers pass them.
using System.Runtime.CompilerServices;
using Microsoft.UI.Composition;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.WinRT;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;
using WinRT.Interop;
using WinUIEx.Messaging;

namespace WinUIEx
{
    /// <summary>
    /// Window styles (WS_*) for <see cref="WindowExtensions.SetWindowStyle"/>.
    /// </summary>
    [Flags]
    public enum WindowStyle : uint
    {
        MaximizeBox = 0x00010000,
        MinimizeBox = 0x00020000,
        ClipSiblings = 0x04000000,
    }

    /// <summary>
    /// Extended window styles (WS_EX_*) for <see cref="WindowExtensions.SetExtendedWindowStyle"/>.
    /// </summary>
    [Flags]
    public enum ExtendedWindowStyle : uint
    {
        ToolWindow = 0x00000080,
    }

    /// <summary>
    /// Window helpers working on the window's AppWindow and handle.
    /// </summary>
    public static class WindowExtensions
    {
        public static nint GetWindowHandle(this Window window) => WindowNative.GetWindowHandle(window);

        public static void Show(this Window window) => window.AppWindow.Show();

        public static void Hide(this Window window) => window.AppWindow.Hide();

        /// <summary>
        /// Moves the window's top-left corner to (x, y) in screen device pixels.
        /// </summary>
        public static void Move(this Window window, int x, int y) => window.AppWindow.Move(new PointInt32(x, y));

        /// <summary>
        /// Moves the window to (x, y) in screen device pixels and sizes it to width x height
        /// device-independent pixels at the window's current DPI.
        /// </summary>
        public static void MoveAndResize(this Window window, double x, double y, double width, double height)
        {
            double scale = GetDpiScale(window.GetWindowHandle());
            window.AppWindow.MoveAndResize(new RectInt32((int)x, (int)y, (int)Math.Round(width * scale), (int)Math.Round(height * scale)));
        }

        /// <summary>
        /// Replaces the window's styles (GWL_STYLE) with the given ones.
        /// </summary>
        public static void SetWindowStyle(this Window window, WindowStyle style)
            => PInvoke.SetWindowLongPtr(new HWND(window.GetWindowHandle()), WINDOW_LONG_PTR_INDEX.GWL_STYLE, (nint)style);

        /// <summary>
        /// Replaces the window's extended styles (GWL_EXSTYLE) with the given ones.
        /// </summary>
        public static void SetExtendedWindowStyle(this Window window, ExtendedWindowStyle style)
            => PInvoke.SetWindowLongPtr(new HWND(window.GetWindowHandle()), WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, (nint)style);

        internal static double GetDpiScale(nint hwnd) => PInvoke.GetDpiForWindow(new HWND(hwnd)) / 96d;
    }

    /// <summary>
    /// Per-window settings over the window's AppWindow and OverlappedPresenter, and the window's
    /// messages, seen through a window subclass.
    /// </summary>
    public sealed class WindowManager
    {
        private static readonly ConditionalWeakTable<Window, WindowManager> _managers = new();

        private readonly nint _hwnd;
        private readonly AppWindow _appWindow;
        // Held here so the delegate lives as long as the subclass that calls it.
        private readonly SUBCLASSPROC _subclassProc;

        private WindowManager(Window window)
        {
            _hwnd = window.GetWindowHandle();
            _appWindow = window.AppWindow;
            _subclassProc = SubclassProc;
            PInvoke.SetWindowSubclass(new HWND(_hwnd), _subclassProc, 0, 0);
        }

        /// <summary>
        /// The window's manager, created on first use.
        /// </summary>
        public static WindowManager Get(Window window) => _managers.GetValue(window, w => new WindowManager(w));

        /// <summary>
        /// Raised for every message the window receives, before the window handles it.
        /// </summary>
        public event EventHandler<WindowMessageEventArgs> WindowMessageReceived;

        private OverlappedPresenter Presenter => (OverlappedPresenter)_appWindow.Presenter;

        private double Scale => WindowExtensions.GetDpiScale(_hwnd);

        public double MinWidth
        {
            get => (Presenter.PreferredMinimumWidth ?? 0) / Scale;
            set => Presenter.PreferredMinimumWidth = (int)Math.Round(value * Scale);
        }

        public double MinHeight
        {
            get => (Presenter.PreferredMinimumHeight ?? 0) / Scale;
            set => Presenter.PreferredMinimumHeight = (int)Math.Round(value * Scale);
        }

        public bool IsAlwaysOnTop
        {
            get => Presenter.IsAlwaysOnTop;
            set => Presenter.IsAlwaysOnTop = value;
        }

        public bool IsMaximizable
        {
            get => Presenter.IsMaximizable;
            set => Presenter.IsMaximizable = value;
        }

        public bool IsMinimizable
        {
            get => Presenter.IsMinimizable;
            set => Presenter.IsMinimizable = value;
        }

        public bool IsResizable
        {
            get => Presenter.IsResizable;
            set => Presenter.IsResizable = value;
        }

        /// <summary>
        /// Setting the kind the window already has keeps its presenter and that presenter's settings.
        /// </summary>
        public AppWindowPresenterKind PresenterKind
        {
            get => _appWindow.Presenter.Kind;
            set
            {
                if (value != _appWindow.Presenter.Kind)
                    _appWindow.SetPresenter(value);
            }
        }

        public double Width
        {
            get => _appWindow.Size.Width / Scale;
            set => _appWindow.Resize(new SizeInt32((int)Math.Round(value * Scale), _appWindow.Size.Height));
        }

        public double Height
        {
            get => _appWindow.Size.Height / Scale;
            set => _appWindow.Resize(new SizeInt32(_appWindow.Size.Width, (int)Math.Round(value * Scale)));
        }

        private LRESULT SubclassProc(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam, nuint uIdSubclass, nuint dwRefData)
        {
            WindowMessageReceived?.Invoke(this, new WindowMessageEventArgs(new Message(uMsg, lParam.Value)));
            return PInvoke.DefSubclassProc(hWnd, uMsg, wParam, lParam);
        }
    }

    /// <summary>
    /// A backdrop that leaves the window's background fully transparent.
    /// </summary>
    public sealed class TransparentTintBackdrop : SystemBackdrop
    {
        // Windows.UI.Composition needs a Windows.System.DispatcherQueue on the thread, which a WinUI
        // thread does not have; the controller made for it is kept for the life of the process.
        private static nint _dispatcherQueueController;
        private static Windows.UI.Composition.Compositor _compositor;

        protected override unsafe void OnTargetConnected(ICompositionSupportsSystemBackdrop connectedTarget, XamlRoot xamlRoot)
        {
            base.OnTargetConnected(connectedTarget, xamlRoot);
            if (_compositor is null)
            {
                if (Windows.System.DispatcherQueue.GetForCurrentThread() is null)
                {
                    DispatcherQueueOptions options = new()
                    {
                        dwSize = (uint)sizeof(DispatcherQueueOptions),
                        threadType = DISPATCHERQUEUE_THREAD_TYPE.DQTYPE_THREAD_CURRENT,
                        apartmentType = DISPATCHERQUEUE_THREAD_APARTMENTTYPE.DQTAT_COM_NONE,
                    };
                    nint controller;
                    PInvoke.CreateDispatcherQueueController(options, &controller);
                    _dispatcherQueueController = controller;
                }
                _compositor = new Windows.UI.Composition.Compositor();
            }
            connectedTarget.SystemBackdrop = _compositor.CreateColorBrush(Microsoft.UI.Colors.Transparent);
        }

        protected override void OnTargetDisconnected(ICompositionSupportsSystemBackdrop disconnectedTarget)
        {
            base.OnTargetDisconnected(disconnectedTarget);
            disconnectedTarget.SystemBackdrop = null;
        }
    }
}

namespace WinUIEx.Messaging
{
    /// <summary>
    /// A window message: its id and lParam.
    /// </summary>
    public readonly struct Message
    {
        public Message(uint messageId, nint lParam)
        {
            MessageId = messageId;
            LParam = lParam;
        }

        public uint MessageId { get; }

        public nint LParam { get; }
    }

    /// <summary>
    /// The message a window received, for <see cref="WindowManager.WindowMessageReceived"/>.
    /// </summary>
    public sealed class WindowMessageEventArgs : EventArgs
    {
        public WindowMessageEventArgs(Message message) => Message = message;

        public Message Message { get; }
    }
}
