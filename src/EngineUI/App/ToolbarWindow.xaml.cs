using System.Drawing;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Accessibility;
using WinUIEx;

namespace Obrotro.EngineUI.App
{
    /// <summary>
    /// The borderless window of the session toolbar. It is as large as its toolbar control, can be
    /// dragged by the gripbar or the bar, and stays in front of the session window.
    /// </summary>
    internal sealed partial class ToolbarWindow : Window
    {
        public readonly WindowManager Manager;
        public readonly ToolbarViewModel ViewModel;
        private readonly WinEventHookHandler _winEventHookHandler;
        private double _rasterizationScale;
        private bool _isPointerPressed;
        private bool _isDragging;
        private Point _pressedCursorPosition;

        public ToolbarWindow(ToolbarViewModel model)
        {
            ViewModel = model;
            this.InitializeComponent();
            this.Closed += ToolbarWindow_Closed;

            this._Toolbar.Loaded += Toolbar_Loaded;
            this._Toolbar.SizeChanged += Toolbar_SizeChanged;
            // The buttons handle the pointer events themselves; the drag needs to see them too.
            this._Toolbar.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(Toolbar_PointerPressed), true);
            this._Toolbar.AddHandler(UIElement.PointerMovedEvent, new PointerEventHandler(Toolbar_PointerMoved), true);
            this._Toolbar.AddHandler(UIElement.PointerReleasedEvent, new PointerEventHandler(Toolbar_PointerReleased), true);
            this._Toolbar.PointerExited += Toolbar_PointerExited;

            this.SystemBackdrop = new TransparentTintBackdrop();
            Manager = WindowManager.Get(this);
            // Zero minimums let the window shrink to the gripbar.
            Manager.MinWidth = 0;
            Manager.MinHeight = 0;
            Manager.IsAlwaysOnTop = false;
            Manager.IsMaximizable = false;
            Manager.IsMinimizable = false;
            Manager.IsResizable = false;
            Manager.PresenterKind = AppWindowPresenterKind.Overlapped;
            this.SetExtendedWindowStyle(ExtendedWindowStyle.ToolWindow);
            this.SetWindowStyle(WindowStyle.ClipSiblings | WindowStyle.MinimizeBox | WindowStyle.MaximizeBox);

            // Any foreground change or reorder may put a window over the toolbar.
            _winEventHookHandler = new WinEventHookHandler(OnWinEvent);
            this.Show();
        }

        /// <summary>
        /// Puts the toolbar in front of the highest window that the session's processes show over the
        /// session window, or else in front of the session window.
        /// </summary>
        private void OnWinEvent(HWINEVENTHOOK hWinEventHook, uint @event, HWND hwnd, int idObject, int idChild, uint idEventThread, uint dwmsEventTime)
        {
            HWND session = App.SessionWindowHandle;
            HWND highest = session.GetHighestWindowInFrontRelatedTo(session);
            new HWND(this.GetWindowHandle()).MoveInFront(highest.IsNull ? session : highest);
        }

        public void Destroy()
        {
            // Closing is queued on the dispatcher, so Destroy may be called from any thread.
            this.DispatcherQueue.TryEnqueue(this.Close);
        }

        private void ToolbarWindow_Closed(object sender, WindowEventArgs args)
        {
            _winEventHookHandler.Dispose();
            Log.TraceInformation("Toolbar window closed.");
        }

        public bool IsConnectionStrengthIndicatorShown() => _Toolbar.IsConnectionStrengthFlyoutShown();

        public void ClickConnectionStrengthButton() => _Toolbar.ClickConnectionStrengthButton();

        public void DisablePinToolbarPointerEvents() => _Toolbar.PinToolbarPointerEventsEnabled = false;

        private void Toolbar_Loaded(object sender, RoutedEventArgs e)
        {
            _rasterizationScale = WindowManagerHelper.GetRasterizationScale(this);
        }

        /// <summary>
        /// The window follows the control's measured size, and the view model gets the same size to
        /// place the toolbar.
        /// </summary>
        private void Toolbar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Manager.Width = _Toolbar.ActualSize.X;
            Manager.Height = _Toolbar.ActualSize.Y;
            ViewModel.Width = _Toolbar.ActualSize.X;
            ViewModel.Height = _Toolbar.ActualSize.Y;
        }

        private void Toolbar_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (!e.GetCurrentPoint(_Toolbar).Properties.IsLeftButtonPressed)
                return;

            _isPointerPressed = PInvoke.GetCursorPos(out _pressedCursorPosition);
            // A button captures the pointer pressed on it; the bar itself is captured here, so the
            // drag keeps getting the moves once the pointer is outside the window.
            if (!e.Handled)
                _Toolbar.CapturePointer(e.Pointer);
        }

        /// <summary>
        /// A pressed pointer that moves drags the toolbar; the button it was pressed on then does not
        /// run its command on release.
        /// </summary>
        private void Toolbar_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (!_isPointerPressed)
            {
                // A move that really is over the pin button gives the button its pointer back.
                if (!_Toolbar.PinToolbarPointerEventsEnabled && !_Toolbar.ShouldIgnorePointerEvent(e))
                    _Toolbar.PinToolbarPointerEventsEnabled = true;
                return;
            }

            if (!PInvoke.GetCursorPos(out Point position) || (!_isDragging && position == _pressedCursorPosition))
                return;

            if (!_isDragging)
            {
                _isDragging = true;
                ViewModel.IsCommandExecutionEnabled = false;
            }
            ViewModel.DragMove(position.X, position.Y);
        }

        private void Toolbar_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            _isPointerPressed = false;
            if (!_isDragging)
                return;

            // The button has seen the release by now, so the commands can run again.
            _isDragging = false;
            ViewModel.SnapToClosestEdge();
            ViewModel.IsCommandExecutionEnabled = true;
            _Toolbar.NotifyCommandExecutionEnabledChanged();
        }

        /// <summary>
        /// An unpinned toolbar collapses to its gripbar when the pointer leaves it, unless it is being
        /// dragged, the event is a stale one about the pin button, or one of its flyouts is open.
        /// </summary>
        private void Toolbar_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (_isDragging || _Toolbar.ShouldIgnorePointerEvent(e) || _Toolbar.HasOpenFlyout)
                return;

            ViewModel.CollapseToolbar();
        }

        public void Move(double x, double y)
        {
            var rasterizationScale = WindowManagerHelper.GetRasterizationScale(this);
            // On a display with another scale, the size is set again so the window keeps fitting
            // the control.
            if (_rasterizationScale != rasterizationScale)
            {
                this.MoveAndResize(x, y, ViewModel.Width, ViewModel.Height);
                _rasterizationScale = rasterizationScale;
            }
            else
            {
                WinUIEx.WindowExtensions.Move(this, (int)x, (int)y);
            }
        }
    }
}
