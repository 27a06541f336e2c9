/*
 * Hosts the multi-monitor custom layout control in a non-resizable overlapped tool window, sizes
 * the window to that control, and hands z-order work to WindowManagerHelper: above the toolbar
 * while its position changes, below the session window on activation. The constructor wires
 * events, configures the window through WinUIEx and shows it at once. Size changes flow from the
 * control into both the window manager and the view model, which then recenters. Move compares the
 * rasterization scale stored at load with the current one to pick a plain move or a
 * move-and-resize.
 */
using Obrotro.Diagnostics.Tracing;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using WinUIEx;
using WinUIEx.Messaging;

namespace Obrotro.EngineUI.App
{
    internal sealed partial class MultiMonitorCustomLayoutWindow : Window
    {
        public readonly WindowManager Manager;
        public readonly MultiMonitorCustomLayoutViewModel ViewModel;
        /// <summary>
        /// Scale recorded at load or at the last scale-changing Move, which compares against it.
        /// </summary>
        private double _rasterizationScale;

        public MultiMonitorCustomLayoutWindow(MultiMonitorCustomLayoutViewModel model)
        {
            ViewModel = model;
            this.InitializeComponent();
            this.Closed += MultiMonitorCustomLayoutWindow_Closed;
            this.Activated += MultiMonitorCustomLayoutWindow_Activated;

            this._MultiMonitorCustomLayout.Loaded += MultiMonitorCustomLayout_Loaded;
            this._MultiMonitorCustomLayout.SizeChanged += MultiMonitorCustomLayout_SizeChanged;

            this.SystemBackdrop = new TransparentTintBackdrop();
            Manager = WindowManager.Get(this);
            // Zero minimums let the window shrink to whatever size the hosted control reports.
            Manager.MinWidth = 0;
            Manager.MinHeight = 0;
            Manager.IsAlwaysOnTop = false;
            Manager.IsMaximizable = false;
            Manager.IsMinimizable = false;
            Manager.IsResizable = false;
            Manager.PresenterKind = AppWindowPresenterKind.Overlapped;
            Manager.WindowMessageReceived += Manager_WindowMessageReceived;
            this.SetExtendedWindowStyle(ExtendedWindowStyle.ToolWindow);
            this.SetWindowStyle(WindowStyle.ClipSiblings | WindowStyle.MinimizeBox | WindowStyle.MaximizeBox);
            this.Show();
        }

        private unsafe void Manager_WindowMessageReceived(object? sender, WindowMessageEventArgs e)
        {
            // The pending WINDOWPOS from LParam is passed with the toolbar handle so placement is
            // adjusted before the move applies; App.ToolbarWindow must already exist.
            if (e.Message.MessageId == Windows.Win32.PInvoke.WM_WINDOWPOSCHANGING)
            {
                WINDOWPOS* info = (WINDOWPOS*)e.Message.LParam;
                var toolbarHandle = new HWND(App.ToolbarWindow!.GetWindowHandle());
                WindowManagerHelper.MoveWindowAbove(this, toolbarHandle, info);
            }
        }

        private void MultiMonitorCustomLayoutWindow_Activated(object sender, WindowActivatedEventArgs args)
        {
            WindowManagerHelper.OnWindowActivated(sender, args,
                () => WindowManagerHelper.MoveWindowBelow(App.SessionWindowHandle, this));
        }

        public void Destroy()
        {
            // Closing is queued on the window's dispatcher, so it happens after Destroy returns.
            this.DispatcherQueue.TryEnqueue(() => this.Close());
        }

        private void MultiMonitorCustomLayoutWindow_Closed(object sender, WindowEventArgs args)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation("MultiMonitorCustomLayout window closed.");
        }

        private void MultiMonitorCustomLayout_Loaded(object sender, RoutedEventArgs e)
        {
            _rasterizationScale = WindowManagerHelper.GetRasterizationScale(this);
        }

        private void MultiMonitorCustomLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Window and view model take the same actual size, so Recenter and Move's resize work
            // with matching dimensions.
            Manager.Width = _MultiMonitorCustomLayout.ActualSize.X;
            Manager.Height = _MultiMonitorCustomLayout.ActualSize.Y;
            ViewModel.Width = _MultiMonitorCustomLayout.ActualSize.X;
            ViewModel.Height = _MultiMonitorCustomLayout.ActualSize.Y;
            ViewModel.Recenter();
        }

        internal void Reset()
        {
            _MultiMonitorCustomLayout?.ResetClicked();
        }

        public void Move(double x, double y)
        {
            double currentRasterScale = WindowManagerHelper.GetRasterizationScale(this);
            // If the scale changed, say from 1.0 at load to 1.5, the window is moved and resized
            // to the view model size and the new scale is stored. Otherwise only the position
            // changes, with x and y truncated to integers.
            if (_rasterizationScale != currentRasterScale)
            {
                this.MoveAndResize(x, y, ViewModel.Width, ViewModel.Height);
                _rasterizationScale = currentRasterScale;
            }
            else
            {
                WinUIEx.WindowExtensions.Move(this, (int)x, (int)y);
            }
        }
    }
}
