/*
 * A borderless tool window that hosts the popup notification content. It sizes itself to that
 * content, keeps its z-order tied to other app windows, and moves when asked. The constructor
 * wires the events and the window style. Loaded caches the display scale, and SizeChanged copies
 * the content size into the window manager and the view model before calling Recenter. Move
 * compares the current scale with the cached one to choose between moving and resizing or only
 * moving.
 */
#pragma warning disable 1591

using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using WinUIEx;

namespace Obrotro.EngineUI.App
{
    internal sealed partial class MultiMonitorPopupNotificationWindow : 
        global::Microsoft.UI.Xaml.Window
    {
        public readonly global::WinUIEx.WindowManager Manager;
        public readonly MultiMonitorPopupNotificationViewModel ViewModel;
        /// <summary>
        /// Set on Loaded and after any Move that saw a different scale; Move compares against it.
        /// </summary>
        private double _rasterizationScale;
        
        public MultiMonitorPopupNotificationWindow(MultiMonitorPopupNotificationViewModel model)
        {
            ViewModel = model;
            this.InitializeComponent();
            Closed += MultiMonitorPopupNotificationWindow_Closed;
            Activated += MultiMonitorPopupNotificationWindow_Activated;

            // Set up layout update event handler to dynamically resize window
            _MultiMonitorPopupNotification.Loaded += MultiMonitorPopupNotification_Loaded;
            // Keeps the window the size of its content whenever the content's layout size changes.
            _MultiMonitorPopupNotification.SizeChanged += MultiMonitorPopupNotification_SizeChanged;

            this.SystemBackdrop = new global::WinUIEx.TransparentTintBackdrop();
            Manager = global::WinUIEx.WindowManager.Get(this);
            // Zero minimums stop the manager from clamping a small notification to a larger size.
            Manager.MinWidth = 0;
            Manager.MinHeight = 0;
            Manager.IsAlwaysOnTop = false;
            Manager.IsMaximizable = false;
            Manager.IsMinimizable = false;
            Manager.IsResizable = false;
            Manager.PresenterKind = AppWindowPresenterKind.Overlapped;
            Manager.WindowMessageReceived += Manager_WindowMessageReceived;
            // make sure you remove Window borders
            this.SetExtendedWindowStyle(global::WinUIEx.ExtendedWindowStyle.ToolWindow);
            // Sets only these flags, leaving out any caption or sizing-frame style.
            this.SetWindowStyle(global::WinUIEx.WindowStyle.ClipSiblings | global::WinUIEx.WindowStyle.MinimizeBox | global::WinUIEx.WindowStyle.MaximizeBox);
            this.Show();
        }

        private void MultiMonitorPopupNotification_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            _rasterizationScale = WindowManagerHelper.GetRasterizationScale(this);
        }

        private unsafe void Manager_WindowMessageReceived(object sender, global::WinUIEx.Messaging.WindowMessageEventArgs e)
        {
            if (e.Message.MessageId == Windows.Win32.PInvoke.WM_WINDOWPOSCHANGING)
            {
                var windowPos = (Windows.Win32.UI.WindowsAndMessaging.WINDOWPOS*)e.Message.LParam;
                // Uses the custom layout window as the stacking reference while it is visible, and
                // the toolbar window otherwise.
                var referenceWindowHandle = new global::Windows.Win32.Foundation.HWND(App.MultiMonitorCustomLayoutWindow?.Visible == true ? App.MultiMonitorCustomLayoutWindow.GetWindowHandle() : App.ToolbarWindow.GetWindowHandle());
                // Passes a pointer to the pending WINDOWPOS, so the helper works with this
                // position change before it takes effect.
                WindowManagerHelper.MoveWindowAbove(this, referenceWindowHandle, windowPos);
            }
        }

        private void MultiMonitorPopupNotificationWindow_Activated(object sender, WindowActivatedEventArgs args)
        {
            // On activation, the callback passes the session window handle and this window to
            // MoveWindowBelow.
            WindowManagerHelper.OnWindowActivated(sender, args,
                onActivated: () => WindowManagerHelper.MoveWindowBelow(App.SessionWindowHandle, this));
        }

        public void Destroy()
        {
            // Queues Close on the window's own dispatcher instead of closing directly in the
            // caller's context.
            this.DispatcherQueue.TryEnqueue(this.Close);
        }

        private void MultiMonitorPopupNotificationWindow_Closed(object sender, WindowEventArgs args)
        {
            Log.TraceInformation("MultiMonitorPopupNotificationWindow window closed.");
        }

        private void MultiMonitorPopupNotification_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
        {
            Manager.Width = _MultiMonitorPopupNotification.ActualSize.X;
            Manager.Height = _MultiMonitorPopupNotification.ActualSize.Y;
            // Stores the size before Recenter so Recenter can use it, and Move later reapplies it
            // when the scale changes.
            ViewModel.Width = _MultiMonitorPopupNotification.ActualSize.X;
            ViewModel.Height = _MultiMonitorPopupNotification.ActualSize.Y;
            ViewModel.Recenter();
        }

        public void Move(double x, double y)
        {
            var rasterizationScale = WindowManagerHelper.GetRasterizationScale(this);
            // If the window is moved from a 100% to a 150% display, the scales differ and the
            // stored size is applied again. If the scale is unchanged, only the position changes,
            // and x of 10.7 is cut to 10.
            if(_rasterizationScale != rasterizationScale)
            {
                this.MoveAndResize(
                    x: x,
                    y: y,
                    width: ViewModel.Width,
                    height: ViewModel.Height);
                // Updates the cache only on this branch, once the resize has been applied at the
                // new scale.
                _rasterizationScale = rasterizationScale;
            }
            else
            {
                global::WinUIEx.WindowExtensions.Move(
                    this,
                    x: (int)x,
                    y: (int)y);
            }
        }
    }
}

#pragma warning restore 1591
