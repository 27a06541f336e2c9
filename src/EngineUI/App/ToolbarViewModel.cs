/*
 * Keeps the observable state behind a session's floating toolbar and turns toolbar button presses
 * into posted messages for the session window. The toolbar sits inside a container rectangle: the
 * session window's bounds in windowed mode or minimized, or one display's bounds in fullscreen.
 * Move requests pass through AttachToContainer, optional clamping and SnapToClosestEdge before X
 * and Y change and the window moves. Initialize must run once after construction: it applies
 * settings, subscribes to session and watcher events, restores dock and orientation, and creates
 * the toolbar window; Close saves state and unhooks. Exact placement waits until the view first
 * reports a positive Width and Height. Switches between toolbar and gripbar are cached in
 * PropertyChanging and repositioned in PropertyChanged once both new dimensions have arrived.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Settings.Library;
using Obrotro.Utility;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using WinUIEx;
using static Windows.Win32.PInvoke;


namespace Obrotro.EngineUI.App;

internal partial class ToolbarViewModel : ObservableObject
{
    #region Fields

    /// <summary>
    /// Captured for the thread that constructs the view model; SetConnectionStrengthScore and the
    /// other indicator methods marshal their updates through it, so those lambdas run on that
    /// thread and not on the caller's.
    /// </summary>
    private DispatcherQueue _dispatcherQueue = DispatcherQueue.GetForCurrentThread();

    /// <summary>
    /// Stays true until the first time Width and Height are both positive;
    /// ToolbarViewModel_PropertyChanged then clears it and does the one full restore and snap,
    /// which needs a known size.
    /// </summary>
    private bool _IsFirstTimeSizeIsSet = true;

    // Create a timer in the view model to fallback on if SessionViewModel.IsResizing could not be disabled properly.
    // For example, if the client is not able to respond to the resizing message correctly, we should not leave the
    // IsResizing property disabled forever.
    private const int SessionResizingTimeoutMilliseconds = 5000;
    /// <summary>
    /// Created lazily by DisableSessionResizing on the toolbar window's dispatcher queue and reused
    /// afterwards; any change of Session.IsResizingEnabled stops it, as does Close.
    /// </summary>
    private DispatcherQueueTimer? _sessionResizingFallbackTimer;

    /// <summary>
    /// Last score drawn by the indicator; SetConnectionStrengthScore redraws only when a new score
    /// differs from it, and a disconnect resets it to Unknown so the next real score always
    /// redraws.
    /// </summary>
    private ConnectionStrengthScore _lastScore = ConnectionStrengthScore.Unknown;

    /// <summary>
    /// Non-null while a toolbar/gripbar switch waits for its new size: Collapsed means the toolbar
    /// is giving way to the gripbar, Visible means the gripbar is giving way to the toolbar.
    /// Cleared once both dimensions are handled, and CollapseAndExecute polls it.
    /// </summary>
    private Visibility? _lastGripbarVisibility;
    /// <summary>
    /// Scaled size of whatever was showing before the switch, used to keep the centre of the new
    /// element where the old one's centre was.
    /// </summary>
    private Windows.Foundation.Size? _lastToolbarSize;
    /// <summary>
    /// Top-left of the gripbar captured as it hides, so that collapsing the toolbar again puts the
    /// gripbar back on the same spot; DragMove clears it so that after a drag the gripbar is
    /// centred instead.
    /// </summary>
    private Windows.Foundation.Point? _lastGripbarPosition;
    /// <summary>
    /// This flag and the next record which of Width and Height has changed during a pending switch;
    /// repositioning happens only after both are set, then both are reset.
    /// </summary>
    private bool _widthUpdated;
    private bool _heightUpdated;

    /// <summary>
    /// Public switch checked by every move helper and by SnapToClosestEdge; while false, those
    /// calls log and return without touching X, Y or the window.
    /// </summary>
    public bool AllowMoving = true;

    #endregion //Fields

    #region Properties

    /// <summary>
    /// Width and Height are in DIPs; multiplying by the toolbar window's rasterization scale gives
    /// the size in the same units as X, Y and Container. Example: Width 400 at scale 1.5 gives 600.
    /// </summary>
    public double ScaledWidth => Width * WindowManagerHelper.GetRasterizationScale(App.ToolbarWindow!);
    public double ScaledHeight => Height * WindowManagerHelper.GetRasterizationScale(App.ToolbarWindow!);
    /// <summary>
    /// Centre of the toolbar in container units, used by SnapToClosestEdge. Example: X 100 with
    /// ScaledWidth 600 gives CenterX 400.
    /// </summary>
    public double CenterX => X + (ScaledWidth / 2);
    public double CenterY => Y + (ScaledHeight / 2);

    /// <summary>
    /// Top-left of the toolbar window in container coordinates, written by the move helpers,
    /// RestoreFullState and SetDefaultState; NaN until one of them runs.
    /// </summary>
    [ObservableProperty]
    private double _x = double.NaN;

    [ObservableProperty]
    private double _y = double.NaN;

    /// <summary>
    /// Width and Height start as NaN and are filled in from the view; every move helper ignores
    /// calls while either is NaN, and the first positive pair triggers the initial placement.
    /// </summary>
    [ObservableProperty]
    private double _width = double.NaN;

    [ObservableProperty]
    private double _height = double.NaN;

    /// <summary>
    /// Rectangle the toolbar is clamped to and snapped against; Empty until attached, and
    /// EnsurePositionWithinContainer skips clamping while its width or height is zero.
    /// </summary>
    [ObservableProperty]
    private Rectangle _container = Rectangle.Empty;

    /// <summary>
    /// ToolbarVisibility and GripbarVisibility are kept opposite by ToggleToolbarVisibility,
    /// GripbarClicked and CollapseToolbar; a change from Visible in either one is what
    /// ToolbarViewModel_PropertyChanging caches.
    /// </summary>
    [ObservableProperty]
    private Visibility _toolbarVisibility = Visibility.Visible; // (!) Icon Bar

    [ObservableProperty]
    private Visibility _gripbarVisibility = Visibility.Collapsed; // (v) Icon Bar

    [ObservableProperty]
    private Orientation _orientation = Orientation.Horizontal;

    [ObservableProperty]
    private DockPosition _dockPosition = DockPosition.Top;

    #region Icon Bar

    /// <summary>
    /// PinToolbarVisibility and HideToolbarVisibility are kept opposite; CollapseToolbar only hides
    /// the toolbar while the pin button is visible, that is while the toolbar is not pinned.
    /// </summary>
    [ObservableProperty]
    private Visibility _pinToolbarVisibility = Visibility.Collapsed; // Pinned Toolbar (Pin), (<)

    /// <summary>
    /// SaveState writes this value to Toolbar_Visibility, so Visible here brings the toolbar back
    /// expanded and pinned at the next restore.
    /// </summary>
    [ObservableProperty]
    private Visibility _hideToolbarVisibility = Visibility.Visible; // Hideable Toolbar (Pin), (<)

    /// <summary>
    /// Set by SessionWatcher_SessionListChanged: shown only when at least two sessions are listed.
    /// </summary>
    [ObservableProperty]
    private Visibility _switchDesktopsVisibility = Visibility.Collapsed; // Switch Desktop (one session)

    [ObservableProperty]
    private Visibility _shortcutsVisibility = Visibility.Visible; // Shortcuts

    [ObservableProperty]
    private Visibility _ctrlAltDelVisibility = Visibility.Visible; // Ctrl-Alt-Del

    /// <summary>
    /// Replaced in Initialize by the result of KeyboardHelper.IsVirtualKeyboardSupported.
    /// </summary>
    [ObservableProperty]
    private Visibility _keyboardVisibility = Visibility.Collapsed;     // Soft keyboard

    [ObservableProperty]
    private Visibility _devicesVisibility = Visibility.Visible; // Devices

    [ObservableProperty]
    private Visibility _preferencesVisibility = Visibility.Visible; // Preferences

    /// <summary>
    /// Becomes Visible the first time SetConnectionStrengthScore sees a score that differs from the
    /// last one.
    /// </summary>
    [ObservableProperty]
    private Visibility _connectionStrengthIndicatorVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private ConnectionStrengthScore _connectionStrengthIndicatorScore = ConnectionStrengthScore.Excellent;

    /// <summary>
    /// Assigned on the dispatcher queue by SetConnectionStrengthScore and
    /// MarkConnectionStrengthScoreAsDisconnected.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private SvgImageSource? _connectionStrengthIndicatorImage;

    /// <summary>
    /// Visible only when multi-monitor support is enabled and more than one display exists;
    /// UpdateFullscreenRestoreButtons reads it to decide whether a non-FullScreen mode may be kept.
    /// </summary>
    [ObservableProperty]
    private Visibility _multiMonitorVisibility = Visibility.Collapsed; // MultiMonitor

    /// <summary>
    /// Minimize, Restore and Fullscreen are all collapsed in desktop lock mode; otherwise Restore
    /// and Fullscreen are kept opposite by UpdateFullscreenRestoreButtons.
    /// </summary>
    [ObservableProperty]
    private Visibility _minimizeVisibility = Visibility.Visible; // Minimize

    [ObservableProperty]
    private Visibility _restoreVisibility = Visibility.Collapsed;// Restore

    [ObservableProperty]
    private Visibility _fullscreenVisibility = Visibility.Visible; // Fullscreen

    [ObservableProperty]
    private Visibility _disconnectVisibility = Visibility.Visible; // Disconnect
    #endregion Icon Bar

    #region Shortcuts Flyout

    [ObservableProperty]
    private Visibility _shortcutCtrlAltDelVisibility = Visibility.Visible; // Ctrl-Shift-Esc

    [ObservableProperty]
    private Visibility _shortcutSwitchAppsVisibility = Visibility.Visible; // Switch Applications

    [ObservableProperty]
    private Visibility _shortcutAppCommandsVisibility = Visibility.Visible; // Application Commands

    [ObservableProperty]
    private Visibility _shortcutCharmsVisibility = Visibility.Visible; // Charms

    [ObservableProperty]
    private Visibility _shortcutStartVisibility = Visibility.Visible; // Start

    #endregion Shortcuts Flyout

    #region MultiMonitor Flyout
    /// <summary>
    /// These three checked flags mirror PerDesktopSettings.FullscreenMode through
    /// UpdateMultiMonitorOptions, so at most one of them is true after that method runs.
    /// </summary>
    [ObservableProperty]
    private bool _multiMonitorExtendToAllDisplaysChecked = false;

    [ObservableProperty]
    private bool _multiMonitorCustomLayoutChecked = false;

    [ObservableProperty]
    private bool _multiMonitorFullscreenChecked = true;

    /// <summary>
    /// Cleared while the session is fullscreen, both by Session_PropertyChanged and by
    /// UpdateMultiMonitorOptions, which enables it only in windowed mode.
    /// </summary>
    [ObservableProperty]
    private bool _multiMonitorFullscreenEnabled = true;

    #endregion
    /// <summary>
    /// Replaced as a whole with the watcher's current list rather than changed in place, so each
    /// update raises PropertyChanged for the binding.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private List<SessionWatcherItem> _sessionList = new List<SessionWatcherItem>();

    /// <summary>
    /// Refilled in place by FetchDeviceList and searched by OnDeviceClicked; changing its contents
    /// raises no PropertyChanged, since the reference stays the same.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private List<DeviceItem> _deviceList = new List<DeviceItem>();

    /// <summary>
    /// Turned off by MarkConnectionStrengthScoreAsDisconnected and back on by
    /// ClearConnectionStrengthIndicatorDisconnectedStatus.
    /// </summary>
    [ObservableProperty]
    private bool _connectionStrengthIndicatorFlyoutEnabled = true;

    [ObservableProperty]
    private bool _multiMonitorTeachingTipVisible = false;

    [ObservableProperty]
    private bool _isEnabled = true;

    /// <summary>
    /// CanExecute source for most relay commands below; the shortcut commands and the three
    /// multi-monitor option commands are declared without it.
    /// </summary>
    [ObservableProperty]
    private bool _isCommandExecutionEnabled = true;

    #endregion // Properties

    #region Constructors/Dispose

    /// <summary>
    /// Session whose events Initialize subscribes to and whose window the toolbar commands target.
    /// </summary>
    public SessionViewModel Session;
    /// <summary>
    /// Raised from MarkConnectionStrengthScoreAsDisconnected on the dispatcher queue, with this
    /// view model as sender.
    /// </summary>
    public EventHandler? OnNetworkBroken;

    /// <summary>
    /// Only stores the session; all subscriptions, settings and window creation happen in
    /// Initialize.
    /// </summary>
    public ToolbarViewModel(SessionViewModel session)
    {
        Session = session;
    }

    /// <summary>
    /// Order matters: visibility flags are set from settings first, then the button states, then
    /// the event hooks, then dock and orientation, and only then is the toolbar window created
    /// around this view model, so it binds to the restored values. Position is restored later, once
    /// a size is known.
    /// </summary>
    public void Initialize()
    {
        // Without global settings the option checks are skipped and the Lock, Disconnect,
        // Preferences and Devices buttons keep their default visibility.
        if (App.GlobalSettings != null)
        {
            // Lock
            if ( !App.GlobalSettings.Toolbar.IsOptionEnabled("Lock") )
            {
                CtrlAltDelVisibility = Visibility.Collapsed;
            }

            // Disconnect
            if ( !App.GlobalSettings.Toolbar.IsOptionEnabled("Disconnect") )
            {
                DisconnectVisibility = Visibility.Collapsed;
            }

            // Preferences
            if ( !App.GlobalSettings.Toolbar.IsOptionEnabled("Preferences") )
            {
                PreferencesVisibility = Visibility.Collapsed;
            }

            // Devices
            if (App.GlobalSettings.Toolbar.IsOptionEnabled("Usb"))
            {
                // The device driver watcher starts only when the Usb option is enabled; Close
                // stops it in every case.
                DeviceDriverWatcher.Start();
            }
            else
            {
                DevicesVisibility = Visibility.Collapsed;
            }
        }

        KeyboardVisibility = KeyboardHelper.IsVirtualKeyboardSupported() ? Visibility.Visible : Visibility.Collapsed;

        // UpdateMultiMonitorButton runs before UpdateFullscreenRestoreButtons because the latter
        // reads MultiMonitorVisibility when choosing the fullscreen mode.
        UpdateMultiMonitorButton();
        UpdateFullscreenRestoreButtons();

        if (App.DesktopSettings != null)
        {
            ToggleToolbarVisibility(App.DesktopSettings.Toolbar_Visibility);
        }

        // The Session and SessionWatcher subscriptions made here are the ones Close removes; the
        // two handlers on this object's own events stay attached.
        SessionWatcher.SessionListChanged += SessionWatcher_SessionListChanged;
        Session.PropertyChanged += Session_PropertyChanged;
        Session.DisplayChanged += Session_DisplayChanged;
        Session.ZOrderChanged += Session_ZOrderChanged;
        PropertyChanging += ToolbarViewModel_PropertyChanging;
        PropertyChanged += ToolbarViewModel_PropertyChanged;

        // Applies dock position, orientation and toolbar visibility for the current mode without
        // any position, which cannot be placed until Width and Height are known.
        RestorePartialState(App.DesktopSettings!.DesktopMode);

        // The toolbar window is built after the view model state is ready and stored on App, where
        // the move helpers and the timer code look it up.
        App.ToolbarWindow = new ToolbarWindow(this);

        // Force refresh of the session list
        SessionWatcher.Reset();

        // Hands the foreground back to the session window once the toolbar window has been
        // created.
        SetForegroundWindow(App.SessionWindowHandle);
    }

    /// <summary>
    /// Saves state first, while X, Y and Container still describe the live toolbar, then releases
    /// the device watcher, the fallback timer and the event hooks, and finally destroys the window.
    /// </summary>
    public void Close()
    {
        // Save state
        SaveState(Session.DesktopMode);

        // Let OS know we're no longer using Device Driver 
        DeviceDriverWatcher.Stop();

        // Stop timer.
        _sessionResizingFallbackTimer?.Stop();
        
        // Unhook
        SessionWatcher.SessionListChanged -= SessionWatcher_SessionListChanged;
        // Session handlers are removed so the session no longer calls back into this view model
        // after Close.
        Session.PropertyChanged -= Session_PropertyChanged;
        Session.DisplayChanged -= Session_DisplayChanged;
        Session.ZOrderChanged -= Session_ZOrderChanged;

        // Close the toolbar window
        App.ToolbarWindow?.Destroy();
        // Clearing the reference makes later App.ToolbarWindow?.Move calls and timer creation do
        // nothing.
        App.ToolbarWindow = null;
    }

    #endregion //Constructors

    #region Event Handlers

    /// <summary>
    /// The watcher event may arrive off the UI thread, so the update is queued on the toolbar
    /// window's dispatcher; with no window the update is dropped.
    /// </summary>
    private void SessionWatcher_SessionListChanged(object? sender, EventArgs e)
    {
        // Call this on the UI Thread
        App.ToolbarWindow?.DispatcherQueue?.TryEnqueue(DispatcherQueuePriority.Normal, delegate
        {
            TraceModule.TraceInformation(new TC(),
                "Session list has changed: [SessionCount: {0}]", SessionWatcher.CurrentSessions.Count);

            // One session collapses the switch button, two or more show it, since switching needs
            // another session to go to.
            SwitchDesktopsVisibility = (SessionWatcher.CurrentSessions.Count < 2) ? Visibility.Collapsed : Visibility.Visible;
            SessionList = SessionWatcher.CurrentSessions;
        });
    }

    // Add a new handler to the PropertyChanging event to ensure GripbarVisibility is set last. Expectation is that there is 
    // no change to the toolbar X & Y original position(or theoritical position) for frequent window size change caused by fonts
    // So we will save the state of last gripbar visibility when set to visible(to show Toolbar), and gripbar position when set to collapse(to show Gripbar).
    private void ToolbarViewModel_PropertyChanging(object? sender, PropertyChangingEventArgs e)
    {
        // PropertyChanging runs before the new value is stored, so the values read here are still
        // the pre-switch ones. A toolbar that is about to hide records Collapsed and its own
        // scaled size, so the gripbar can be centred where the toolbar was.
        if (e.PropertyName == nameof(ToolbarVisibility) && ToolbarVisibility == Visibility.Visible)
        {
            _lastGripbarVisibility = Visibility.Collapsed;
            _lastToolbarSize = new Windows.Foundation.Size(ScaledWidth, ScaledHeight);
        }
        else if (e.PropertyName == nameof(GripbarVisibility) && GripbarVisibility == Visibility.Visible)
        {
            // A gripbar that is about to hide records Visible, its top-left and its scaled size,
            // so the toolbar can be centred on it and the gripbar can later return to this spot.
            _lastGripbarVisibility = Visibility.Visible;
            _lastGripbarPosition = new Windows.Foundation.Point(X, Y);
            _lastToolbarSize = new Windows.Foundation.Size(ScaledWidth, ScaledHeight);
            App.ToolbarWindow?.DisablePinToolbarPointerEvents();
        }
    }
    /// <summary>
    /// Reacts only to Width and Height changes, and only once both are positive; changes of other
    /// properties and a NaN or zero size are ignored.
    /// </summary>
    private void ToolbarViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(Width) || e.PropertyName == nameof(Height))
        {
            if (Width > 0 && Height > 0)
            {
                // First time Width and Height are set, place it properly.
                if( _IsFirstTimeSizeIsSet )
                {
                    // Cleared before the restore, so the X and Y writes made by the restore and
                    // the snap cannot re-enter this branch.
                    _IsFirstTimeSizeIsSet = false;

                    // Restores saved or default X, Y and Container, moves the window there while
                    // attaching to the matching container, then snaps to the nearest edge.
                    RestoreFullState(App.DesktopSettings!.DesktopMode);
                    MoveWithoutCorrection(X, Y);
                    SnapToClosestEdge();
                }

                // Keep GripBar Position Fixed: This needs to be placed after setting the X and Y position for the first time.
                if (_lastGripbarVisibility != null)
                {
                    // A switch changes both dimensions, and each arrives in its own
                    // PropertyChanged call; repositioning waits until both have been seen so the
                    // new size is complete.
                    if(e.PropertyName == nameof(Width))
                    {
                        _widthUpdated = true;
                    }
                    if (e.PropertyName == nameof(Height))
                    {
                        _heightUpdated = true;
                    }
                    if (_widthUpdated == true && _heightUpdated == true)
                    {
                        // Toolbar to gripbar: the gripbar goes back to its cached spot when one
                        // exists, otherwise it is centred on the old toolbar along the docked
                        // axis.
                        if (_lastGripbarVisibility == Visibility.Collapsed)
                        {
                            if (_lastGripbarPosition.HasValue)
                            {
                                // The cached spot is clamped into the container, since it may have
                                // been captured under a different layout.
                                MoveWithCorrection(_lastGripbarPosition.Value.X, _lastGripbarPosition.Value.Y);
                            }
                            else if (_lastToolbarSize.HasValue)
                            {
                                if (Orientation == Orientation.Horizontal)
                                {
                                    // Keeps the centre fixed: toolbar 600 wide at X 200, gripbar
                                    // 100 wide, gives X = 200 + (300 - 50) = 450, so both centres
                                    // sit at 500.
                                    MoveWithCorrection(X + ((_lastToolbarSize.Value.Width / 2) - (ScaledWidth / 2)), Y);
                                }
                                else
                                {
                                    // Same centring on the vertical axis, for a toolbar docked
                                    // left or right.
                                    MoveWithCorrection(X, Y + ((_lastToolbarSize.Value.Height / 2) - (ScaledHeight / 2)));
                                }
                            }
                            // Clear cache
                            _lastToolbarSize = null;
                            // Both caches are cleared so a later switch cannot reuse stale values.
                            _lastGripbarPosition = null;
                        }
                        else if (_lastGripbarVisibility == Visibility.Visible)
                        {
                            // Gripbar to toolbar: the toolbar is centred on the gripbar and
                            // clamped into the current container. Example: gripbar 100 wide at X
                            // 450, toolbar 600 wide, gives X = 450 + (50 - 300) = 200.
                            if (_lastToolbarSize.HasValue)
                            {
                                if (Orientation == Orientation.Horizontal)
                                {
                                    // Only _lastToolbarSize is cleared on this path;
                                    // _lastGripbarPosition is kept for the next collapse.
                                    MoveWithinContainer(X + ((_lastToolbarSize.Value.Width / 2) - (ScaledWidth / 2)), Y);
                                }
                                else
                                {
                                    MoveWithinContainer(X, Y + ((_lastToolbarSize.Value.Height / 2) - (ScaledHeight / 2)));
                                }

                                // Clear cache
                                _lastToolbarSize = null;
                            }
                        }

                        // Clear Flags
                        _lastGripbarVisibility = null;
                        // Resetting the pending flag also releases any action CollapseAndExecute
                        // is waiting to run.
                        _widthUpdated = false;
                        _heightUpdated = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A DesktopMode change updates the Fullscreen and Restore buttons and, in fullscreen, disables
    /// the multi-monitor Fullscreen option and resyncs the option checks.
    /// </summary>
    private void Session_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(Session.DesktopMode))
        {
            bool isFullScreen = Session.DesktopMode == Settings.Library.DesktopMode.Fullscreen;

            UpdateFullscreenRestoreButtons(isFullScreen);
            MultiMonitorFullscreenEnabled = !isFullScreen;

            if (isFullScreen)
            {
                // When Desktop mode is Fullscreen, make sure the Multi-Monitor options are updated.
                UpdateMultiMonitorOptions();
            }
        }
        else if(e.PropertyName == nameof(Session.IsResizingEnabled))
        {
            // Any change of IsResizingEnabled means the client answered, so the fallback timer is
            // stopped before it can re-enable resizing itself.
            if (_sessionResizingFallbackTimer != null)
            {
                TraceModule.TraceVerbose(new TC(),
                    "{0} changed, stopping the session resizing fallback timer.", nameof(Session.IsResizingEnabled));
                _sessionResizingFallbackTimer.Stop();
            }
        }
    }

    /// <summary>
    /// Display count may have changed, so the multi-monitor button is recomputed first and the
    /// fullscreen buttons after, since they depend on it.
    /// </summary>
    private void Session_DisplayChanged(object? sender, DisplayChangedEventArgs args)
    {
        UpdateMultiMonitorButton();
        UpdateFullscreenRestoreButtons();
    }

    /// <summary>
    /// Places the toolbar window in Z-order relative to the window the event names; nothing happens
    /// while no toolbar window exists.
    /// </summary>
    private void Session_ZOrderChanged(object? sender, ZOrderChangedEventArgs e)
    {
        if (App.ToolbarWindow != null)
        {
            HWND hWnd = new HWND(App.ToolbarWindow.GetWindowHandle());
            HWND hWndAbove = new HWND(e.WindowAboveHandle);
            WindowManagerHelper.SetWindowZOrder(hWnd, hWndAbove);
        }
    }

    #endregion //Event Handlers

    #region Move Functions

    /// <summary>
    /// Adapts (Orientation and position for the toolbar) and Move the toolbar by mouse dragging based on the point coordinates.
    /// If the rectangle (calculated with width and height set to 0) of the point is within the toolbar, move the toolbar along-side with the mouse pointer.
    /// Otherwise, move the toolbar to the closest edges.
    /// </summary>
    /// <param name="x">The X coordinate of the point, which is the mouse position in DIPs, also equals the new toolbar's theoritical X coordinate original position.</param>
    /// <param name="y">The Y coordinate of the point, which is the mouse position in DIPs, also equals the new toolbar's theoritical Y coordinate original position.</param>
    public void DragMove(double x, double y)
    {
        // x and y are the pointer position; the nearest container edge to the pointer picks the
        // new dock position and orientation, and the toolbar is then centred on the pointer.
        TraceModule.TraceInformation(new TC(),
            "Center of rotation: x={0}, y={1}", x, y);

        // After a drag the old gripbar spot no longer applies, so the next collapse centres the
        // gripbar instead of jumping back.
        _lastGripbarPosition = null;

        // In fullscreen this picks the display under the pointer, so dragging onto another monitor
        // moves the toolbar to that monitor's container.
        AttachToContainer((int)x, (int)y);

        // Distances from the pointer to each container edge. Example: container 0,0,1920x1080 and
        // pointer (100,540) give top 540, bottom 540, left 100, right 1820, so the left edge wins.
        double topDistance = Math.Abs(y - Container.Y);
        double bottomDistance = Math.Abs((Container.Y + Container.Height) - y);
        double leftDistance = Math.Abs(x - Container.X);
        double rightDistance = Math.Abs((Container.X + Container.Width) - x);

        TraceModule.TraceInformation(new TC(),
            "Distance to the edge: top={0}, bottom={1}, left={2}, right={3}", topDistance, bottomDistance, leftDistance, rightDistance);

        DockPosition prevDockPosition = DockPosition;
        // Comparisons are strict, so a tie for the smallest distance falls through to the last
        // branch and docks at the top horizontally.
        if (topDistance < bottomDistance && topDistance < leftDistance && topDistance < rightDistance)
        {
            Orientation = Orientation.Horizontal;
            DockPosition = DockPosition.Top;
        }
        else if (bottomDistance < topDistance && bottomDistance < leftDistance && bottomDistance < rightDistance)
        {
            Orientation = Orientation.Horizontal;
            DockPosition = DockPosition.Bottom;
        }
        else if (rightDistance < topDistance && rightDistance < bottomDistance && rightDistance < leftDistance)
        {
            Orientation = Orientation.Vertical;
            DockPosition = DockPosition.Right;
        }
        else if (leftDistance < topDistance && leftDistance < bottomDistance && leftDistance < rightDistance)
        {
            Orientation = Orientation.Vertical;
            DockPosition = DockPosition.Left;
        }
        else
        {
            Orientation = Orientation.Horizontal;
            DockPosition = DockPosition.Top;
        }

        // Adjust toolbar position based on Orientation change and DockPosition change
        // Refer: WI-7293

        double newX = X;
        double newY = Y;

        // Each transition centres the toolbar on the pointer. Where the dock moves between a
        // horizontal and a vertical edge, the offsets swap ScaledHeight and ScaledWidth to match
        // the rotated footprint. Example: a 600x40 toolbar going from Top to Left with the pointer
        // at (30,500) gives newX 10 and newY 200.
        if ((prevDockPosition == DockPosition.Top && DockPosition == DockPosition.Bottom) || 
            (prevDockPosition == DockPosition.Bottom && DockPosition == DockPosition.Bottom))
        {
            newX = x - ScaledWidth / 2;
            newY = y - ScaledHeight / 2;
        }
        else if ((prevDockPosition == DockPosition.Top && DockPosition == DockPosition.Right) || 
            (prevDockPosition == DockPosition.Bottom && DockPosition == DockPosition.Left))
        {
            newX = x - ScaledHeight / 2;
            newY = y - ScaledWidth / 2;
        }
        else if ((prevDockPosition == DockPosition.Top && DockPosition == DockPosition.Left) || 
            (prevDockPosition == DockPosition.Bottom && DockPosition == DockPosition.Right))
        {
            newX = x - ScaledHeight / 2;
            newY = y - ScaledWidth / 2;
        }
        else if ((prevDockPosition == DockPosition.Bottom && DockPosition == DockPosition.Top) || 
            (prevDockPosition == DockPosition.Top  && DockPosition == DockPosition.Top))
        {
            newX = x - ScaledWidth / 2;
            newY = y - ScaledHeight / 2;
        }
        else if ((prevDockPosition == DockPosition.Right && DockPosition == DockPosition.Top) || 
            (prevDockPosition == DockPosition.Left && DockPosition == DockPosition.Top))
        {
            newX = x - ScaledHeight / 2;
            newY = y - ScaledWidth / 2;
        }
        else if ((prevDockPosition == DockPosition.Right && DockPosition == DockPosition.Bottom) || 
            (prevDockPosition == DockPosition.Left && DockPosition == DockPosition.Bottom))
        {
            newX = x - ScaledHeight / 2;
            newY = y - ScaledWidth / 2;
        }
        else if ((prevDockPosition == DockPosition.Right && DockPosition == DockPosition.Left) || 
            (prevDockPosition == DockPosition.Left && DockPosition == DockPosition.Left))
        {
            newX = x - ScaledWidth / 2;
            newY = y - ScaledHeight / 2;
        }
        else if ((prevDockPosition == DockPosition.Left && DockPosition == DockPosition.Right) || 
            (prevDockPosition == DockPosition.Right && DockPosition == DockPosition.Right))
        {
            newX = x - ScaledWidth / 2;
            newY = y - ScaledHeight / 2;
        }

        // The corrected move clamps the result into the container chosen above; snapping is left
        // to a later call.
        MoveWithCorrection(newX, newY);
    }

    /// <summary>
    /// Move the toolbar by the XY position without checking if we can move due to MultiMonitor Layout Limitations.
    /// Instead, move the toolbar to the closest edges when mouse button released.
    /// The mouseup will invoke the action: SnapToClosestEdge(). 
    /// </summary>
    /// <param name="x">The X coordinate of the point, which is the mouse position in DIPs, also equals the new toolbar's theoritical X coordinate original position.</param>
    /// <param name="y">The Y coordinate of the point, which is the mouse position in DIPs, also equals the new toolbar's theoritical Y coordinate original position.</param>
    public void Move(double x, double y)
    {
        // Public entry point for a move that should finish docked: the position is clamped into
        // its container, then snapped to the nearest edge.
        TraceModule.TraceInformation(new TC(), "Try to move toolbar window to position: ({0},{1})", x, y);

        if (Double.IsNaN(Width) ||  Double.IsNaN(Height))
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  Toolbar's width or height have not been set yet.");
            return;
        }

        // Clamping before snapping keeps the centre used by SnapToClosestEdge inside the
        // container.
        MoveWithCorrection(x, y);
        SnapToClosestEdge();
    }

    /// <summary>
    /// Attaches to the container containing the requested top-left, clamps into it, then stores X
    /// and Y and moves the window; a point outside every display in fullscreen keeps the previous
    /// container.
    /// </summary>
    public void MoveWithCorrection(double x, double y)
    {
        TraceModule.TraceInformation(new TC(), "Try to move toolbar window (with correction) to position: ({0},{1})", x, y);
        
        if (!AllowMoving)
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  The toolbar is not allowed to be moved.");
            return;
        }

        if (Double.IsNaN(Width) || Double.IsNaN(Height))
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  Toolbar's width or height have not been set yet.");
            return;
        }

        // Coordinates are truncated to int for the container lookup only; X and Y keep their
        // fractional values.
        AttachToContainer((int)x, (int)y);

        //Adjust the width and height based on Orientation
        EnsurePositionWithinContainer(ref x, ref y);

        // Move to selected location
        X = x;
        Y = y;

        TraceModule.TraceInformation(new TC(), "Toolbar window moved to position: ({0},{1})", X, Y);
        // The window is moved to the clamped coordinates, the same values just stored in X and Y.
        App.ToolbarWindow?.Move(x,y);
    }

    /// <summary>
    /// Same as MoveWithCorrection but with no clamping, for callers such as SnapToClosestEdge and
    /// MoveWithinContainer whose coordinates are already derived from the container.
    /// </summary>
    public void MoveWithoutCorrection(double x, double y)
    {
        TraceModule.TraceInformation(new TC(), "Try to move toolbar window (without correction) to position: ({0},{1})", x, y);

        if (!AllowMoving)
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  The toolbar is not allowed to be moved.");
            return;
        }

        if (Double.IsNaN(Width) || Double.IsNaN(Height))
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  Toolbar's width or height have not been set yet.");
            return;
        }

        AttachToContainer((int)x, (int)y);

        X = x;
        Y = y;

        TraceModule.TraceInformation(new TC(), "Toolbar window moved to position: ({0},{1})", X, Y);
        App.ToolbarWindow?.Move(x, y);
    }

    /// <summary>
    ///  Snap the toolbar window to the closest edge;
    /// </summary>
    public void SnapToClosestEdge()
    {
        // Docks the toolbar against the container edge nearest to its centre. Only the coordinate
        // across that edge changes, and DockPosition and Orientation are left as they are.
        TraceModule.TraceInformation(new TC(),
           "Snapping to the closest edge.");

        if (!AllowMoving)
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  The toolbar is not allowed to be moved.");
            return;
        }

        if (Double.IsNaN(Width) ||  Double.IsNaN(Height))
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  Toolbar's width or height have not been set yet.");
            return;
        }

        // Compute the distance between center point of the toolbar and the edges of the container
        // Get closest edge to snap
        double topDistance = Math.Abs(CenterY - Container.Y);
        // Example: container 0,0,1920x1080 and a 300x40 toolbar at (800,900) give centre (950,920)
        // and distances top 920, bottom 160, left 950, right 970, so the bottom wins and Y becomes
        // 1040 while X stays 800.
        double bottomDistance = Math.Abs((Container.Y + Container.Height) - CenterY);
        double leftDistance = Math.Abs(CenterX - Container.X);
        double rightDistance = Math.Abs((Container.X + Container.Width) - CenterX);

        TraceModule.TraceInformation(new TC(), $"X={X}, Y={Y}, Width={Width}, Height={Height}, CenterX={CenterX}, CenterY={CenterY}");
        TraceModule.TraceInformation(new TC(), $"Container = {Container}");
        TraceModule.TraceInformation(new TC(), $"top={topDistance}, bottom={bottomDistance}, left={leftDistance}, righ={rightDistance}");

        // Strict comparisons again: when two edges tie for the smallest distance, the final branch
        // docks at the top.
        if (topDistance < bottomDistance && topDistance < leftDistance && topDistance < rightDistance)
        {
            TraceModule.TraceInformation(new TC(), "Closes edge is the top.");
            MoveWithoutCorrection(X, Container.Y);
            
        }
        else if (bottomDistance < topDistance && bottomDistance < leftDistance && bottomDistance < rightDistance)
        {
            TraceModule.TraceInformation(new TC(), "Closes edge is the bottom.");
            // Bottom edge minus the scaled height makes the toolbar's lower side touch the
            // container's bottom.
            MoveWithoutCorrection(X, (Container.Y + Container.Height) - ScaledHeight);
        }
        else if (rightDistance < topDistance && rightDistance < bottomDistance && rightDistance < leftDistance)
        {
            TraceModule.TraceInformation(new TC(), "Closes edge is the right.");
            // Right edge minus the scaled width makes the toolbar's right side touch the
            // container's right edge.
            MoveWithoutCorrection((Container.X + Container.Width) - ScaledWidth, Y);
        }
        else if (leftDistance < topDistance && leftDistance < bottomDistance && leftDistance < rightDistance)
        {
            TraceModule.TraceInformation(new TC(), "Closes edge is the left.");
            MoveWithoutCorrection(Container.X, Y);
        }
        else
        {
            TraceModule.TraceInformation(new TC(), "Closes edge is the top (by default).");
            MoveWithoutCorrection(X, Container.Y);
        }
    }

    #endregion // Move Functions

    #region Helpers

    /// <summary>
    /// In windowed mode, or while minimized, the container is the session window's rectangle. In
    /// fullscreen it is the display whose bounds contain the point, from the session's fullscreen
    /// layout when that list is non-empty, otherwise from the displays covering the session bounds.
    /// </summary>
    private void AttachToContainer(int x, int y, bool mayUseDefaultInFullscreen=false)
    {
        if (Session.DesktopMode == Settings.Library.DesktopMode.Windowed || Session.IsMinimized)
        {
            //Session.GetBounds() isn't updated when session is minimized
            Container = new Rectangle((int)Session.X, (int)Session.Y, (int)Session.Width, (int)Session.Height);
            TraceModule.TraceInformation(new TC(), "Attaching to container {0} in {1} mode.", Container, Session.DesktopMode);
        }
        else if (Session.DesktopMode == Settings.Library.DesktopMode.Fullscreen)
        {
            // A session with zero width or height has no usable container, so the current one is
            // kept.
            if(Session.Width == 0 || Session.Height == 0)
            {
                //This can happen when the session window is not yet created, which could occur when a duplicate session is started. In such cases, there's no valid 
                //container, so just return and don't change the container.
                return;
            }
            // A null FullscreenDisplayLayout makes the Count comparison false, so the display
            // helper's list is used instead.
            var displayLayout = Session.FullscreenDisplayLayout?.Count > 0 ? Session.FullscreenDisplayLayout : DisplayHelper.GetDisplaysForSessionRectangle(Session.GetBounds());
            if(displayLayout.Count == 0)
            {
                TraceModule.TraceError(new TC(), "Could not retrieve list of displays in the current display layout.");
                return;
            }

            foreach (DisplayInfo displayInfo in displayLayout)
            {
                Rectangle bounds = displayInfo.Bounds;
                // Rectangle.Contains includes the left and top edges but not the right and bottom
                // ones, so (1920,0) falls on a display starting at x 1920, not on the one ending
                // there.
                if (bounds.Contains(x, y))
                {
                    Container = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    TraceModule.TraceInformation(new TC(), "Attaching to container {0} in {1} mode.", Container, Session.DesktopMode);
                    return;
                }
            }

            // When no display contains the point, the container stays unchanged unless the caller
            // allows falling back to the first display in the layout.
            if(mayUseDefaultInFullscreen)
            {
                //Use primary display's working area as container (since that's where session opens by default on startup)
                Rectangle bounds = displayLayout[0].Bounds;
                Container = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                TraceModule.TraceInformation(new TC(), "Attaching to default container {0} in {1} mode.", Container, Session.DesktopMode);
            }
        }
    }

    /// <summary>
    /// Decides whether a saved container still matches reality: in fullscreen it must exactly equal
    /// one current display's bounds, in windowed mode it must exactly equal the session rectangle;
    /// any other mode is invalid. Example: a saved 1920x1080 container on a display now reporting
    /// 2560x1440 is rejected.
    /// </summary>
    private bool IsValidContainer(Rectangle container, DesktopMode mode)
    {
        if (mode == Settings.Library.DesktopMode.Fullscreen)
        {
            // Get current list of displays.
            IReadOnlyList<Utility.DisplayInfo> displayLayout = Obrotro.Utility.DisplayHelper.GetDisplaysForSessionRectangle(Session.GetBounds());
            if (displayLayout.Count == 0)
            {
                TraceModule.TraceError(new TC(), "Could not retrieve list of displays in the current display layout.");
                return false;
            }

            foreach (DisplayInfo displayInfo in displayLayout)
            {
                Rectangle bounds = displayInfo.Bounds;
                if (bounds == container)
                {
                    TraceModule.TraceInformation(new TC(), "Container {0} is valid for {1} mode.", container, mode);
                    return true;
                }
            }
        }
        else if (mode == Settings.Library.DesktopMode.Windowed)
        {
            // A session whose position or size is still NaN cannot be compared, so the saved
            // container is treated as invalid.
            if(Double.IsNaN(Session.X) || Double.IsNaN(Session.Y) || Double.IsNaN(Session.Width) || Double.IsNaN(Session.Height))
            {
                TraceModule.TraceInformation(new TC(), "Session position, widht or height have not been determined yet.");
                return false;
            }

            Rectangle windowedBounds = new Rectangle((int)Session.X, (int)Session.Y, (int)Session.Width, (int)Session.Height);
            if (container == windowedBounds)
            {
                TraceModule.TraceInformation(new TC(), "Container {0} is valid for {1} mode.", container, mode);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clamps into the container already attached before moving, so the container lookup inside
    /// MoveWithoutCorrection is done with a point already inside it.
    /// </summary>
    private void MoveWithinContainer(double x, double y)
    {
        TraceModule.TraceInformation(new TC(), "Try to move toolbar window (within the current container) to position: ({0},{1})", x, y);

        if (!AllowMoving)
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  The toolbar is not allowed to be moved.");
            return;
        }

        if (Double.IsNaN(Width) || Double.IsNaN(Height))
        {
            TraceModule.TraceInformation(new TC(), "    Ignoring operation.  Toolbar's width or height have not been set yet.");
            return;
        }

        EnsurePositionWithinContainer(ref x, ref y);

        MoveWithoutCorrection(x, y);
    }

    /// <summary>
    /// Clamps the top-left so the scaled toolbar fits the container. Example: container
    /// 0,0,1920x1080, toolbar 600x40, x 1500 and y -10 become x 1320 and y 0. The right check runs
    /// after the left one, so a toolbar wider than its container ends up right-aligned.
    /// </summary>
    private void EnsurePositionWithinContainer(ref double x, ref double y)
    {
        if (Container.Width > 0 && Container.Height > 0)
        {
            double width = ScaledWidth;
            double height = ScaledHeight;
            if (x < Container.X)
            {
                x = Container.X;
            }
            if ((x + width) > (Container.X + Container.Width))
            {
                x = (Container.X + Container.Width) - width;
            }
            if (y < Container.Y)
            {
                y = Container.Y;
            }
            if ((y + height) > (Container.Y + Container.Height))
            {
                y = (Container.Y + Container.Height) - height;
            }
        }
    }

    /// <summary>
    /// Writes dock, orientation, truncated position and container under the fullscreen or windowed
    /// keys of the given mode; the visibility key is shared by both modes and written in every
    /// case.
    /// </summary>
    public void SaveState(DesktopMode mode)
    {
        if (App.DesktopSettings == null)
            return;

        if (mode == DesktopMode.Fullscreen)
        {
            App.DesktopSettings.Toolbar_Fullscreen_DockPosition = DockPosition;
            App.DesktopSettings.Toolbar_Fullscreen_Orientation = Orientation;
            App.DesktopSettings.Toolbar_Fullscreen_Position = new(new((int)X, (int)Y));
            App.DesktopSettings.Toolbar_Fullscreen_Container = new(new(Container.X,Container.Y, Container.Width, Container.Height));
        }
        else if(mode == DesktopMode.Windowed)
        {
            App.DesktopSettings.Toolbar_Windowed_DockPosition = DockPosition;
            App.DesktopSettings.Toolbar_Windowed_Orientation = Orientation;
            App.DesktopSettings.Toolbar_Windowed_Position = new(new((int)X, (int)Y));
            App.DesktopSettings.Toolbar_Windowed_Container = new(new(Container.X, Container.Y, Container.Width, Container.Height));
        }

        App.DesktopSettings.Toolbar_Visibility = HideToolbarVisibility;

        TraceModule.TraceInformation(new TC(), "Saving toolbar state:");
        TraceModule.TraceInformation(new TC(), "    DesktopMode = {0}", mode);
        TraceModule.TraceInformation(new TC(), "    DockPosition = {0}", DockPosition);
        TraceModule.TraceInformation(new TC(), "    Orientation = {0}", Orientation);
        TraceModule.TraceInformation(new TC(), "    Position = [{0},{1}]", (int)X, (int)Y);
        TraceModule.TraceInformation(new TC(), "    Container = {0}", Container);
        TraceModule.TraceInformation(new TC(), "    Visibility = {0}", HideToolbarVisibility);
    }

    /// <summary>
    /// Restores dock, orientation and visibility first, then the saved position and container for
    /// the mode. Any missing value, a container that no longer matches a display or the session, or
    /// a position outside that container falls back to SetDefaultState.
    /// </summary>
    public void RestoreFullState(DesktopMode mode)
    {
        if (App.DesktopSettings == null)
            return;

        RestorePartialState(mode);

        Point? position = null;
        Rectangle? container = null;

        //Load state
        if (mode == DesktopMode.Fullscreen)
        {
            position = App.DesktopSettings.Toolbar_Fullscreen_Position;
            container = App.DesktopSettings.Toolbar_Fullscreen_Container;
        }
        else if (mode == DesktopMode.Windowed)
        {
            position = App.DesktopSettings.Toolbar_Windowed_Position;
            container = App.DesktopSettings.Toolbar_Windowed_Container;
        }

        //Check state validity
        if (position == null)
        {
            TraceModule.TraceInformation(new TC(), "No position was loaded.  Setting the default toolbar state.");
            SetDefaultState(mode);
        }
        else if (container == null)
        {
            TraceModule.TraceInformation(new TC(), "No container was loaded.  Setting the default toolbar state.");
            SetDefaultState(mode);
        }
        else if (!IsValidContainer((Rectangle)container, mode))
        {
            TraceModule.TraceInformation(new TC(), "Container {0} is not valid.  Setting the default toolbar state.", container.Value);
            SetDefaultState(mode);
        }
        else if (!((Rectangle)container).Contains(position.Value.X, position.Value.Y))
        {
            TraceModule.TraceInformation(new TC(), "Loaded position ({0},{1}) is not contained within loaded container ({2}).  Setting the default toolbar state.", position.Value.X, position.Value.Y, container.Value);
            SetDefaultState(mode);
        }
        else
        {
            //Set valid service state
            Container = (Rectangle)container;
            X = position.Value.X;
            Y = position.Value.Y;

            TraceModule.TraceInformation(new TC(), "Restoring toolbar state:");
            TraceModule.TraceInformation(new TC(), "    DesktopMode = {0}", mode);
            TraceModule.TraceInformation(new TC(), "    Position = [{0},{1}]", (int)X, (int)Y);
        }
    }

    /// <summary>
    /// Restores only values that need no size or container, which is why Initialize can call it
    /// before the toolbar has been measured.
    /// </summary>
    public void RestorePartialState(DesktopMode state)
    {
        if (App.DesktopSettings == null)
            return;

        if(state == DesktopMode.Fullscreen)
        {
            DockPosition = App.DesktopSettings.Toolbar_Fullscreen_DockPosition;
            Orientation = App.DesktopSettings.Toolbar_Fullscreen_Orientation;
        }
        else if(state == DesktopMode.Windowed)
        {
            DockPosition = App.DesktopSettings.Toolbar_Windowed_DockPosition;
            Orientation = App.DesktopSettings.Toolbar_Windowed_Orientation;
        }

        ToggleToolbarVisibility(App.DesktopSettings.Toolbar_Visibility);

        TraceModule.TraceInformation(new TC(), $"Restoring toolbar state:");
        TraceModule.TraceInformation(new TC(), $"    DesktopMode = {state}");
        TraceModule.TraceInformation(new TC(), $"    DockPosition = {DockPosition}");
        TraceModule.TraceInformation(new TC(), $"    Orientation = {Orientation}");
        TraceModule.TraceInformation(new TC(), $"    Visibility = {HideToolbarVisibility}");
    }

    /// <summary>
    /// Docks horizontally at the top centre of the container, which is the session rectangle in
    /// windowed mode or the first listed display in fullscreen; if no display is found, the current
    /// container is used.
    /// </summary>
    private void SetDefaultState(DesktopMode state)
    {
        DockPosition = DockPosition.Top;
        Orientation = Orientation.Horizontal;

        ToggleToolbarVisibility(App.DesktopSettings != null ? App.DesktopSettings.Toolbar_Visibility : Visibility.Collapsed);

        //Set container
        if (state == DesktopMode.Windowed)
        {
            Container = new Rectangle((int)Session.X, (int)Session.Y, (int)Session.Width, (int)Session.Height);
        }
        else if (state == DesktopMode.Fullscreen)
        {
            IReadOnlyList<Utility.DisplayInfo> displayLayout = Obrotro.Utility.DisplayHelper.GetDisplaysForSessionRectangle(Session.GetBounds());
            if (displayLayout.Count > 0)
            {
                Rectangle bounds = displayLayout[0].Bounds;
                Container = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        //Set position
        float containerDpi = DisplayHelper.GetDpiScaleForMonitorWithPoint(Container.X + (Container.Width / 2), Container.Y);
        // Width in DIPs is scaled by the DPI of the monitor at the container's top centre.
        // Example: container 0,0,1920x1080, Width 400 and scale 1.5 give X = 960 - 300 = 660 and Y
        // = 0.
        X = Container.X + (Container.Width / 2) - (Width * containerDpi / 2);
        Y = Container.Y;

        TraceModule.TraceInformation(new TC(), "Setting default state for the toolbar:");
        TraceModule.TraceInformation(new TC(), "    DesktopMode = {0}", state);
        TraceModule.TraceInformation(new TC(), "    DockPosition = {0}", DockPosition);
        TraceModule.TraceInformation(new TC(), "    Orientation = {0}", Orientation);
        TraceModule.TraceInformation(new TC(), "    Visibility = {0}", HideToolbarVisibility);
        TraceModule.TraceInformation(new TC(), "    Position = [{0},{1}]", (int)X, (int)Y);
        TraceModule.TraceInformation(new TC(), "    Container Rectangle = {0}", Container);
    }

    /// <summary>
    /// Visible shows the toolbar pinned; Collapsed shows the gripbar with the pin button. The
    /// setters raise PropertyChanging, so ToolbarViewModel_PropertyChanging records the switch and
    /// the next size change repositions the new element.
    /// </summary>
    private void ToggleToolbarVisibility(Visibility visibility)
    {      
        if (visibility == Visibility.Visible)
        {
            GripbarVisibility = Visibility.Collapsed;
            ToolbarVisibility = Visibility.Visible;
        
            PinToolbarVisibility = Visibility.Collapsed;
            HideToolbarVisibility = Visibility.Visible;
        }
        else if(visibility == Visibility.Collapsed)
        {
            ToolbarVisibility = Visibility.Collapsed;
            GripbarVisibility = Visibility.Visible;
            HideToolbarVisibility = Visibility.Collapsed;
            PinToolbarVisibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// The option check runs on the caller's thread; the comparison and the image update run on the
    /// captured dispatcher queue, so _lastScore is touched only there. Example: Good, Good, Fair
    /// redraws twice.
    /// </summary>
    public void SetConnectionStrengthScore(ConnectionStrengthScore score)
    {
        if (!App.GlobalSettings.Toolbar.IsOptionEnabled("Connection"))
        {
            TraceModule.TraceWarning(new TC(), "Connetion Strength Indicator option is disabled");
            return;
        }
        _dispatcherQueue.TryEnqueue(() =>
        {
            if (score != _lastScore)
            {
                ConnectionStrengthIndicatorVisibility = Visibility.Visible;
                ConnectionStrengthIndicatorImage = ConvertConnectionStrengthStatusToImage(score);

                _lastScore = score;
            }
        });
    }

    /// <summary>
    /// Maps the four known scores to their icon resources; any failure while building the source is
    /// logged and answered with an empty SvgImageSource, so a non-null image is always returned.
    /// </summary>
    private static SvgImageSource ConvertConnectionStrengthStatusToImage(ConnectionStrengthScore score)
    {
        try
        {
            string resourcePath = score switch
            {
                ConnectionStrengthScore.Excellent => "ms-appx:///Assets/Images/theme-dark/connection-strength-4.svg",
                ConnectionStrengthScore.Good => "ms-appx:///Assets/Images/theme-dark/connection-strength-3.svg",
                ConnectionStrengthScore.Fair => "ms-appx:///Assets/Images/theme-dark/connection-strength-2.svg",
                ConnectionStrengthScore.Poor => "ms-appx:///Assets/Images/theme-dark/connection-strength-1.svg",
                _ => string.Empty,
            };

            return new SvgImageSource(new Uri(resourcePath));
        }
        catch (Exception ex)
        {
            TraceModule.TraceError(new TC(), "Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
            return new SvgImageSource();
        }
    }

    /// <summary>
    /// Shows the disconnected icon, disables the flyout and raises OnNetworkBroken; resetting
    /// _lastScore to Unknown makes the next score redraw even if it equals the one shown before.
    /// </summary>
    public void MarkConnectionStrengthScoreAsDisconnected()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            ConnectionStrengthIndicatorImage = new SvgImageSource(new Uri("ms-appx:///Assets/Images/theme-dark/connection-strength-disconnected.svg"));
            
            ConnectionStrengthIndicatorFlyoutEnabled = false;

            // Calling local event.
            OnNetworkBroken!.Invoke(this, null!);

            _lastScore = ConnectionStrengthScore.Unknown;
        });
    }

    /// <summary>
    /// Only the flyout is re-enabled; the indicator image changes again with the next score that
    /// differs from Unknown.
    /// </summary>
    public void ClearConnectionStrengthIndicatorDisconnectedStatus()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            ConnectionStrengthIndicatorFlyoutEnabled = true;
        });
    }

    #region Toolbar Commands

    /// <summary>
    /// Lock mode hides Minimize, Fullscreen and Restore and returns before touching
    /// Session.FullscreenMode. With fullscreen unsupported only Fullscreen and Restore are hidden.
    /// The maximized argument, when given, overrides the state read from Session.DesktopMode.
    /// </summary>
    internal void UpdateFullscreenRestoreButtons(bool? maximized = null)
    {
        if (App.GlobalSettings.DesktopLockMode)
        {
            FullscreenVisibility = Visibility.Collapsed;
            RestoreVisibility = Visibility.Collapsed;
            MinimizeVisibility = Visibility.Collapsed;
            return;
        }

        bool fullscreenEnabled = GlobalSettingsExtensions.IsFullscreenSupportEnabled(App.GlobalSettings);
        if (!fullscreenEnabled)
        {
            FullscreenVisibility = Visibility.Collapsed;
            RestoreVisibility = Visibility.Collapsed;
            return;
        }

        // A saved mode other than FullScreen is kept only while the multi-monitor button is
        // visible; with a single display or multi-monitor disabled the session is told to use
        // plain FullScreen.
        FullscreenMode expectedFullscreenMode = App.PerDesktopSettings?.FullscreenMode ?? FullscreenMode.FullScreen;
        if (expectedFullscreenMode != FullscreenMode.FullScreen && MultiMonitorVisibility != Visibility.Visible)
        {
            expectedFullscreenMode = FullscreenMode.FullScreen;
        }
        Session.FullscreenMode = expectedFullscreenMode;

        bool isMaximized = maximized ?? Session.DesktopMode == Settings.Library.DesktopMode.Fullscreen;
        FullscreenVisibility = isMaximized ? Visibility.Collapsed : Visibility.Visible;
        RestoreVisibility = isMaximized ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Multi-monitor support must be enabled and more than one display present; when the button
    /// shows, the option checks are refreshed to match the saved mode.
    /// </summary>
    internal void UpdateMultiMonitorButton()
    {
        bool multiMonitorEnabled = GlobalSettingsExtensions.IsMultiMonitorSupportEnabled(App.GlobalSettings);
        if (!multiMonitorEnabled)
        {
            MultiMonitorVisibility = Visibility.Collapsed;
            return;
        }

        MultiMonitorVisibility = Obrotro.Utility.DisplayHelper.GetDisplayCount() > 1
            ? Visibility.Visible : Visibility.Collapsed;

        if(MultiMonitorVisibility == Visibility.Visible)
        {
            UpdateMultiMonitorOptions();
        }
    }

    /// <summary>
    /// Does nothing while the multi-monitor button is hidden. Example: a saved ExtendToAllDisplays
    /// checks only that option and clears the other two.
    /// </summary>
    internal void UpdateMultiMonitorOptions()
    {
        if (MultiMonitorVisibility == Visibility.Visible)
        {
            FullscreenMode fullscreenMode = App.PerDesktopSettings?.FullscreenMode ?? FullscreenMode.FullScreen;
            MultiMonitorExtendToAllDisplaysChecked = fullscreenMode == FullscreenMode.ExtendToAllDisplays;
            MultiMonitorCustomLayoutChecked = fullscreenMode == FullscreenMode.CustomLayout;
            MultiMonitorFullscreenChecked = fullscreenMode == FullscreenMode.FullScreen;
            MultiMonitorFullscreenEnabled = Session.DesktopMode == Settings.Library.DesktopMode.Windowed;
        }
    }

    internal void ShowMultiMonitorTeachingTip()
    {
        // We only want to show the TeachingTip when the Toolbar is being displayed.  It would be
        // weird to open the MultiMonitor menu for the first time and not see the TeachingTip.
        if (ToolbarVisibility == Visibility.Visible)
        {
            MultiMonitorTeachingTipVisible = true;
        }
    }
    /// <summary>
    /// Collapses only a visible toolbar that is not pinned, by hiding the toolbar before showing
    /// the gripbar; keyboard access-key display mode is left in every case.
    /// </summary>
    public void CollapseToolbar()
    {
        if (ToolbarVisibility == Visibility.Visible)
        {
            if (PinToolbarVisibility == Visibility.Visible)
            {
                ToolbarVisibility = Visibility.Collapsed;
                GripbarVisibility = Visibility.Visible;
            }
        }
        if (AccessKeyManager.IsDisplayModeEnabled)
            AccessKeyManager.ExitDisplayMode();
    }

    /// <summary>
    /// Cleared and refilled from PrefUI for the current session id; the list object itself stays
    /// the same.
    /// </summary>
    internal void FetchDeviceList()
    {
        DeviceList.Clear();
        DeviceList.AddRange(PrefUI.GetDeviceMenuItems(App.Parameters.SessionId!));
    }

    internal void OnDeviceClicked(uint deviceId)
    {
        // Find returns the default item when no device matches, and the Id check treats that as
        // absent, so an id of 0 is never acted on.
        DeviceItem deviceItem = DeviceList.Find(d => d.Id == deviceId);
        if (deviceItem.Id == 0)
        {
            // device is not present in the list
            return;
        }

        // Clicking a checked device releases it and clicking an unchecked one attaches it.
        if (deviceItem.IsChecked)
        {
            PrefUI.ReleaseDevice(App.Parameters.SessionId!, deviceId);
        }
        else
        {
            PrefUI.AttachDevice(App.Parameters.SessionId!, deviceId);
        }
    }

    /// <summary>
    /// Disables session resizing and starts a one-shot timer that turns it back on if the client
    /// never answers. The interval is set only when the timer is first created; later calls restart
    /// the existing timer with the interval it already has.
    /// </summary>
    internal void DisableSessionResizing(int timeoutMilliseconds=SessionResizingTimeoutMilliseconds)
    {
        Session.IsResizingEnabled = false;

        if (_sessionResizingFallbackTimer == null)
        {
            TraceModule.TraceInformation(new TC(), "Creating the session resizing fallback timer.");
            _sessionResizingFallbackTimer = App.ToolbarWindow?.DispatcherQueue?.CreateTimer();
            if (_sessionResizingFallbackTimer == null)
            {
                TraceModule.TraceWarning(new TC(), "Could not create the session resizing fallback timer.");
                // Without a dispatcher there is no fallback, so resizing is re-enabled at once
                // rather than left off.
                Session.IsResizingEnabled = true; // Don't expect to get here. Make sure we don't leave it disabled.
                return;
            }
            _sessionResizingFallbackTimer.Interval = TimeSpan.FromMilliseconds(timeoutMilliseconds);
            _sessionResizingFallbackTimer.Tick += SessionResizingFallbackTimer_Tick;
        }
        else
        {
            TraceModule.TraceInformation(new TC(), "Stopping the session resizing fallback timer.");
            // Stopping before Start restarts the countdown from zero on every call.
            _sessionResizingFallbackTimer.Stop();
        }

        TraceModule.TraceInformation(new TC(), "Starting the session resizing fallback timer: Interval={0}", SessionResizingTimeoutMilliseconds);
        _sessionResizingFallbackTimer.Start();
    }

    /// <summary>
    /// Stops the timer so it fires only once, then re-enables resizing only if it is still off,
    /// leaving an earlier re-enable untouched.
    /// </summary>
    private void SessionResizingFallbackTimer_Tick(DispatcherQueueTimer sender, object args)
    {
        using var traceScope = TraceModule.TraceEntryExit(new TC());

        if (sender != null)
        {
            TraceModule.TraceInformation(new TC(), "Stopping the session resizing fallback timer.");
            sender.Stop();
        }

        if (!Session.IsResizingEnabled)
        {
            TraceModule.TraceInformation(new TC(), "Enabling session resizing: {0}=true", nameof(Session.IsResizingEnabled));
            Session.IsResizingEnabled = true;
        }
    }

    /// <summary>
    /// Collapses an unpinned toolbar first so the action runs on the gripbar layout. If nothing is
    /// pending, or the dispatcher refuses the retry, the action runs at once on the caller's
    /// thread; otherwise it runs later from the dispatcher queue.
    /// </summary>
    internal void CollapseAndExecute(Action action)
    {
        if (ToolbarVisibility == Visibility.Visible)
        {
            if (PinToolbarVisibility == Visibility.Visible)
            {
                CollapseToolbar();
            }
        }

        static void DelayAndExecute(ToolbarViewModel vm, Action action)
        {
            // While the toolbar is still waiting for the size update of a toolbar/gripbar switch,
            // retry every 100 ms so that the action runs after the toolbar has been repositioned.
            if (vm._lastGripbarVisibility != null
                && vm._dispatcherQueue?.TryEnqueue(async () => { await Task.Delay(100); DelayAndExecute(vm, action); }) == true)
                return;
            else
                action?.Invoke();
        }
        // When the toolbar was already collapsed or pinned, no switch is pending and the action
        // runs immediately.
        DelayAndExecute(this, action);
    }

    /// <summary>
    /// Clicking the gripbar expands the toolbar, hiding the gripbar first so the switch is cached
    /// as a gripbar-to-toolbar change.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void GripbarClicked()
    {
        GripbarVisibility = Visibility.Collapsed;
        ToolbarVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Pins the toolbar: only the pin and hide buttons swap, and the toolbar itself stays shown.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void PinToolbarClicked()
    {
        PinToolbarVisibility = Visibility.Collapsed;
        HideToolbarVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Makes the toolbar hideable again; it stays expanded until CollapseToolbar runs.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void HideToolbarClicked()
    {
        HideToolbarVisibility = Visibility.Collapsed;
        PinToolbarVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Toolbar state is saved before the preferences dialog is awaited.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private async Task PreferencesClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Preferences");
        SaveState(Session.DesktopMode);
        await PrefUI.LaunchPreferencesDialogAsync(App.Parameters.SessionId!, App.Parameters.ParentId!);
    }

    /// <summary>
    /// Brings the chosen session window to the front: a minimized window gets a posted SC_RESTORE,
    /// its process is allowed to take the foreground, and a failed attempt flashes the taskbar
    /// button. The topmost step depends on this toolbar's session being fullscreen, not on the
    /// target's mode.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void SwitchDesktopsClicked(SessionWatcherItem? item)
    {
        if (item != null)
        {
            SessionWatcherItem sessionItem = item.Value;
            HWND sessionHWnd = new HWND(sessionItem.WindowHandle);
            WINDOWPLACEMENT windowPlacement = new WINDOWPLACEMENT();
            // GetWindowPlacement requires the length field to hold the structure size before the
            // call.
            windowPlacement.length = (uint)Marshal.SizeOf(typeof(WINDOWPLACEMENT));

            PInvoke.GetWindowPlacement(sessionHWnd, ref windowPlacement);
            if (windowPlacement.showCmd == SHOW_WINDOW_CMD.SW_SHOWMINIMIZED)
            {
                PInvoke.PostMessage(sessionHWnd, PInvoke.WM_SYSCOMMAND, PInvoke.SC_RESTORE, 0);
            }

            PInvoke.AllowSetForegroundWindow(sessionItem.ProcessId);

            if (!PInvoke.SetForegroundWindow(sessionHWnd))
            {
                TraceModule.TraceWarning(new TC(), "Failed to bring the window to the foreground.");
                PInvoke.FlashWindow(sessionHWnd, (BOOL)true); // Place the window's taskbar button in an alert state until the user takes action.
            }

            bool sessionIsInFullscreenMode = Session.DesktopMode == Settings.Library.DesktopMode.Fullscreen;
            if (sessionIsInFullscreenMode)
            {
                // Ugly hack to set the session window's Z-order to make sure it's on top.
                PInvoke.SetWindowPos(sessionHWnd, new HWND(HWND_TOPMOST), 0, 0, 0, 0, SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOSIZE);
            }
        }
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void CtrlAltDelClicked()
    {
        // Logs the click, then sends the Ctrl-Alt-Del key sequence through KeyboardHelper.
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("CtrlAltDel");
        KeyboardHelper.SendCtrlAltDelKeys();
    }

    /// <summary>
    /// Resizing is disabled before the toolbar collapses and SC_RESTORE is posted; the buttons are
    /// updated to the restored state without waiting for the session to report its mode.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void RestoreClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Restore");

        // Disable session resizing until the client sends the ENG2UI_Resize_Done message.
        DisableSessionResizing(SessionResizingTimeoutMilliseconds);

        CollapseAndExecute(() =>
        {
            PInvoke.PostMessage(App.SessionWindowHandle, PInvoke.WM_SYSCOMMAND, PInvoke.SC_RESTORE, (nint)default);
            UpdateFullscreenRestoreButtons(maximized: false);
        });
    }

    /// <summary>
    /// Same sequence as RestoreClicked, but posts SC_MAXIMIZE and shows the Restore button.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void FullscreenClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("FullScreen");

        // Disable session resizing until the client sends the ENG2UI_Resize_Done message.
        DisableSessionResizing(SessionResizingTimeoutMilliseconds);

        CollapseAndExecute(() =>
        {
            PInvoke.PostMessage(App.SessionWindowHandle, PInvoke.WM_SYSCOMMAND, PInvoke.SC_MAXIMIZE, (nint)default);
            UpdateFullscreenRestoreButtons(maximized: true);
        });
    }

    /// <summary>
    /// Declared without CanExecute, so this shortcut runs even while IsCommandExecutionEnabled is
    /// false.
    /// </summary>
    [RelayCommand]
    private void ShortcutSwitchAppsClicked()
    {
        KeyboardHelper.SendCtrlAltTabKeys();
    }

    [RelayCommand]
    private void ShortcutStartClicked()
    {
        KeyboardHelper.SendWindowsKey();
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void KeyboardClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Keyboard");
        KeyboardHelper.ShowVirtualKeyboard();
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void DevicesClicked()
    {
        // nothing to do here as the devices deive UI menu item is already populated in toolbar vm
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void ShortcutsClicked()
    {
        // nothing to do here
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void ConnectionStrengthClicked()
    {
        // nothing to do here
    }

    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void MultiMonitorClicked()
    {
        // nothing to do here
    }

    /// <summary>
    /// Posts the custom maximize message with the mode in wParam, stores the mode in the
    /// per-desktop settings when present, and shows the Restore button.
    /// </summary>
    [RelayCommand]
    private void MultiMonitorExtendToAllDisplaysClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("MultiMonitor");

        // Disable session resizing until the client sends the ENG2UI_Resize_Done message.
        DisableSessionResizing(SessionResizingTimeoutMilliseconds);

        CollapseAndExecute(() =>
        {
            // Maximize to all displays
            WindowMessageComm.PostMessage(App.SessionWindowHandle, WindowMessageType.UI2ENG_Maximize, (nuint)FullscreenMode.ExtendToAllDisplays, 0);
            if (App.PerDesktopSettings != null)
            {
                App.PerDesktopSettings.FullscreenMode = FullscreenMode.ExtendToAllDisplays;
            }
            UpdateFullscreenRestoreButtons(maximized: true);
        });
    }

    /// <summary>
    /// At most one custom layout window exists: it is created and hooked only when none exists,
    /// then shown; the fullscreen mode is not changed here.
    /// </summary>
    [RelayCommand]
    private void MultiMonitorCustomLayoutClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("MultiMonitor");

        // Don't create multiple MultiMonitorCustomLayoutWindow windows.  So if one exists, just activate it.
        if (App.MultiMonitorCustomLayoutWindow == null)
        {
            Session.MultiMonitorCustomLayout.CreateWindow();
            App.MultiMonitorCustomLayoutWindow!.Closed += OnMultiMonitorCustomLayoutWindowClosed;
        }

        App.MultiMonitorCustomLayoutWindow?.Show();
    }

    /// <summary>
    /// Same flow as ExtendToAllDisplays, but with the plain FullScreen mode.
    /// </summary>
    [RelayCommand]
    private void MultiMonitorFullscreenClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("MultiMonitor");

        // Disable session resizing until the client sends the ENG2UI_Resize_Done message.
        DisableSessionResizing(SessionResizingTimeoutMilliseconds);

        CollapseAndExecute(() =>
        {
            // Maximize to Primary Display
            WindowMessageComm.PostMessage(App.SessionWindowHandle, WindowMessageType.UI2ENG_Maximize, (nuint)FullscreenMode.FullScreen, 0);
            if (App.PerDesktopSettings != null)
            {
                App.PerDesktopSettings.FullscreenMode = FullscreenMode.FullScreen;
            }
            UpdateFullscreenRestoreButtons(maximized: true);
        });
    }

    /// <summary>
    /// Minimizing does not disable session resizing, unlike the restore and maximize commands.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void MinimizeClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Minimize");
        CollapseAndExecute(() =>
        {
            PInvoke.PostMessage(App.SessionWindowHandle, PInvoke.WM_SYSCOMMAND, PInvoke.SC_MINIMIZE, (nint)default);
        });
    }

    /// <summary>
    /// Disconnect closes the session window through a posted SC_CLOSE once the toolbar has
    /// collapsed.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsCommandExecutionEnabled))]
    private void DisconnectClicked()
    {
        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Disconnect");
        CollapseAndExecute(() =>
        {
            PInvoke.PostMessage(App.SessionWindowHandle, PInvoke.WM_SYSCOMMAND, PInvoke.SC_CLOSE, (nint)default);
        });
    }

    /// <summary>
    /// Unhooks from the closed window so a later window does not collect repeated handlers, then
    /// resyncs the option checks with whatever mode the layout editor saved.
    /// </summary>
    private void OnMultiMonitorCustomLayoutWindowClosed(object sender, WindowEventArgs args)
    {
        if (sender is MultiMonitorCustomLayoutWindow multiMonitorCustomLayoutWindow)
        {
            multiMonitorCustomLayoutWindow.Closed -= OnMultiMonitorCustomLayoutWindowClosed;

            // Don't change the multimonitor mode unless/until the custom layout editor UI completes.
            UpdateMultiMonitorOptions();
        }
    }

    #endregion //Toolbar Commands

    #endregion //Helpers
}
