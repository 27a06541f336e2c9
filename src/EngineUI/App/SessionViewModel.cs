using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Settings.Library;
using Obrotro.Utility;

namespace Obrotro.EngineUI.App;

/// <summary>
/// Represents the state of a single ICA session, including its window size, position, and associated toolbar visibility.
/// Provides methods for applying changes to UI elements as well as notifications for changes made by the user.
/// </summary>
internal partial class SessionViewModel : ObservableObject
{
    #region properties

    [ObservableProperty]
    private double _width = double.NaN;

    [ObservableProperty]
    private double _height = double.NaN;

    [ObservableProperty]
    private double _x = double.NaN;

    [ObservableProperty]
    private double _y = double.NaN;

    [ObservableProperty]
    private FullscreenMode _fullscreenMode;

    [ObservableProperty]
    private DesktopMode _desktopMode;

    /// <summary>
    /// Session viewmodel has author privilege for resizing session.
    /// </summary>
    [ObservableProperty]
    private bool _isResizingEnabled;
    
    /// <summary>
    /// Session viewmodel is currently minimized.
    /// </summary>
    [ObservableProperty]
    private bool _isMinimized;
    
    /// <summary>
    /// Session viewmodel has an active Preferences dialog window that belongs to the current session process.
    /// </summary>
    [ObservableProperty]
    private bool _isPreferencesDialogActive = false;

    /// <summary>
    /// Full-screen session display information, useful for laying out popup windows.
    /// Corrections are applied here which are necessary because the window does not occupy the entire work area normally on fullscreen.
    /// </summary>
    [ObservableProperty]
    private IReadOnlyList<DisplayInfo> _fullscreenDisplayLayout;

    #endregion properties

    #region child_viewmodels

    /// <summary>
    /// The toolbar window for this session.
    /// </summary>
    public ToolbarViewModel Toolbar;

    /// <summary>
    /// The connection strength indicator button and flyout for this session.
    /// </summary>
    public ConnectionStrengthIndicatorViewModel ConnectionStrengthIndicator;

    /// <summary>
    /// Handles initializing, displaying, and closing the multi monitor custom layout popup.
    /// </summary>
    public MultiMonitorCustomLayoutViewModel MultiMonitorCustomLayout;

    /// <summary>
    /// Handles initializing, displaying, and closing the multi monitor popup notification flyout.
    /// </summary>
    public MultiMonitorPopupNotificationViewModel MultiMonitorPopupNotification;

    #endregion child_viewmodels

    #region events
    
    public event EventHandler<DisplayChangedEventArgs> DisplayChanged;
    public event EventHandler<ZOrderChangedEventArgs> ZOrderChanged;

    #endregion events

    public SessionViewModel()
    {
        // Each new session replaces the shared CommWindow held on App. Close destroys that same
        // shared instance.
        App.CommWindow = new CommWindow();
        
        // The child view models are built after CommWindow exists and receive this session as
        // their owner.
        Toolbar = new ToolbarViewModel(this);
        ConnectionStrengthIndicator = new ConnectionStrengthIndicatorViewModel(this);
        MultiMonitorCustomLayout = new MultiMonitorCustomLayoutViewModel(this);
        MultiMonitorPopupNotification = new MultiMonitorPopupNotificationViewModel(this);
    }

    public void Initialize()
    {
        Log.TraceInformation("Initializing session.");

        // Desktop settings could possibly be null if it fails to instantiate, so we check here to prevent any NullReferenceExceptions.
        if (App.DesktopSettings != null)
        {
            App.DesktopSettings.DesktopModeChanged += DesktopSettings_DesktopModeChanged;
        }

        // When desktop settings are unavailable, the current DesktopMode is kept.
        this.DesktopMode = App.DesktopSettings?.DesktopMode ?? this.DesktopMode;
        this.PropertyChanged += SessionViewModel_PropertyChanged;

        // The toolbar is initialized only after the PropertyChanged handler is attached.
        Toolbar?.Initialize();

        // The session starts with its toolbar and popups hidden until Show is called.
        this.Hide();
    }

    private void DesktopSettings_DesktopModeChanged(object sender, SettingsChangedEventArgs<DesktopMode> args)
    {
        // The old value is read from the view model before the new one is applied to it.
        DesktopMode from = this.DesktopMode;
        DesktopMode to = args.Value;
        Log.TraceInformation("The settings event DesktopMode has fired: [OldValue: {0}, NewValue: {1}]", from, to);
        this.DesktopMode = to;
    }

    private void SessionViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Only changes to IsPreferencesDialogActive are forwarded to the window manager. Every
        // other property change is ignored here.
        if (args.PropertyName == nameof(IsPreferencesDialogActive))
        {
            WindowManagerHelper.OnViewModelPropertyChanged(sender, args);
        }
    }

    public void Close()
    {
        // The session watcher is stopped first, before any windows are torn down.
        SessionWatcher.Stop();
        Log.TraceInformation("Destroying windows.");

        if (App.DesktopSettings != null)
        {
            App.DesktopSettings.DesktopModeChanged -= DesktopSettings_DesktopModeChanged;
        }

        // Delete the multi-monitor custom layout windows.
        MultiMonitorPopupNotification?.Close();
        // Both are closed before either is cleared: closing one reaches
        // WindowManagerHelper.OnViewModelPropertyChanged, which reads the other.
        MultiMonitorCustomLayout?.Close();
        // Each child is closed and then set to null, so the null-conditional calls in Move, Resize
        // and repeated Close calls skip it.
        MultiMonitorPopupNotification = null;
        
        MultiMonitorCustomLayout = null;

        // Delete the toolbar.
        Toolbar?.Close();
        Toolbar = null;

        // Delete the comm window.
        App.CommWindow?.Destroy();
        // Clearing the static reference lets a later session create a fresh comm window.
        App.CommWindow = null;
    }

    /// <summary>
    /// Returns the bounding box of the ICA session window as derived from the X, Y, Width, and Height of the ViewModel.
    /// This is not the actual image of the session output window, but it should be bound to the parent window's frame.
    /// </summary>
    public Rectangle GetBounds()
    {
        // The casts truncate toward zero, so 10.9 becomes 10. While any value is still its NaN
        // default, the resulting rectangle field is unspecified.
        return new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
    }

    /// <summary>
    /// Method for applying session window movement from the main process, without comm window.
    /// Should only be used for movement driven from the XenDesktopProxy.
    /// 
    /// Used in older architecture: SessionWindow.OnCachedWindowInfoChange.
    /// </summary>
    public void Move(double x, double y)
    {
        
        Log.TraceVerbose("Session window moved to position: ({0}, {1})", x, y);
        // The deltas are taken before X and Y are overwritten, so the toolbar keeps its offset
        // from the session. X and Y start as the session window's place (App.OnLaunched), so the
        // first delta is not NaN.
        var deltaX = x - X;
        var deltaY = y - Y;

        X = x;
        Y = y;

        // Update window position.
        Toolbar?.MoveWithoutCorrection(Toolbar.X + deltaX, Toolbar.Y + deltaY);
        MultiMonitorCustomLayout?.Recenter();
        MultiMonitorPopupNotification?.Recenter();
    }

    /// <summary>
    /// Method to be invoked by the IPC callback on the UI thread to resize both the toolbar and session window.
    /// Should only be used when the session is resized from the XenDesktopProxy, for example when orientation changes on smartphone.
    /// 
    /// Used in older architecture: SessionWindow.OnCachedWindowInfoChange.
    /// </summary>
    public void Resize(double width, double height)
    {
        Width = width;
        Height = height;

        // The popups are recentered after Width and Height are set, so they center against the new
        // size.
        MultiMonitorCustomLayout?.Recenter();
        MultiMonitorPopupNotification?.Recenter();

        // Keep toolbar at the same relative dock position.
        if (Toolbar != null && Toolbar.AllowMoving && DesktopMode == DesktopMode.Windowed)
        {
            var x = Toolbar.X;
            var y = Toolbar.Y;
            // Only Bottom and Right docks follow the resize, because their toolbar edge is
            // measured from the session's far edge. Top and Left keep their current X and Y.
            // Example: Y=0, Height=800, toolbar Height=40 puts the toolbar at y=760.
            switch (Toolbar.DockPosition)
            {
                case Microsoft.UI.Xaml.Automation.DockPosition.Bottom:
                    y = this.Y + this.Height - Toolbar.Height;
                    break;
                case Microsoft.UI.Xaml.Automation.DockPosition.Right:
                    x = this.X + this.Width - Toolbar.Width;
                    break;
            }

            Toolbar.Move(x, y);
        }
    }

    public void Show()
    {
        Log.TraceInformation("Showing windows.");

        // Show the session detail toolbar window, if it is available.
        if (App.ToolbarWindow != null && !App.ToolbarWindow.Visible)
        {
            WinUIEx.WindowExtensions.Show(App.ToolbarWindow);
        }

        // Show the multi monitor custom layout window, if it is available.
        if (App.MultiMonitorCustomLayoutWindow != null && !App.MultiMonitorCustomLayoutWindow.Visible)
        {
            WinUIEx.WindowExtensions.Show(App.MultiMonitorCustomLayoutWindow);
        }

        // Show the multi monitor popup notification window, if it is available.
        if (App.MultiMonitorPopupNotificationWindow != null && !App.MultiMonitorPopupNotificationWindow.Visible)
        {
            WinUIEx.WindowExtensions.Show(App.MultiMonitorPopupNotificationWindow);
        }
    }

    public void Hide()
    {
        Log.TraceInformation("Hiding windows.");

        // Hide the session detail toolbar window, if it is available.
        if (App.ToolbarWindow != null && App.ToolbarWindow.Visible)
        {
            WinUIEx.WindowExtensions.Hide(App.ToolbarWindow);
        }

        // Hide the multi monitor custom layout window, if it is available.
        if (App.MultiMonitorCustomLayoutWindow != null && App.MultiMonitorCustomLayoutWindow.Visible)
        {
            WinUIEx.WindowExtensions.Hide(App.MultiMonitorCustomLayoutWindow);
        }

        // Hide the multi monitor popup notification window, if it is available.
        if (App.MultiMonitorPopupNotificationWindow != null && App.MultiMonitorPopupNotificationWindow.Visible)
        {
            WinUIEx.WindowExtensions.Hide(App.MultiMonitorPopupNotificationWindow);
        }
    }

    internal void OnDisplayChanged(DisplayChangedEventArgs args)
    {
        // The event is raised with this view model as the sender. If there are no subscribers,
        // nothing happens.
        this.DisplayChanged?.Invoke(this, args);
    }

    internal void OnZOrderChanged(ZOrderChangedEventArgs args)
    {
        this.ZOrderChanged?.Invoke(this, args);
    }
}
