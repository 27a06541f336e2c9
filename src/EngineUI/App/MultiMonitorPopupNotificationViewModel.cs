/*
 * Drives the popup that asks how the session should use newly added displays. It follows the same
 * window lifetime pattern as the custom layout view model: a single instance is held in
 * App.MultiMonitorPopupNotificationWindow and IsActive changes are forwarded to
 * WindowManagerHelper. Move and Recenter clamp and center the popup inside the session bounds.
 * When multi-monitor support is enabled and the display count rises to at least two, it either
 * replays an action remembered in the desktop settings or shows the popup. The three action
 * handlers can store the user's choice, then extend the session to all displays, apply or edit a
 * custom layout, or show a teaching tip.
 */
using Obrotro.Settings.Library;
using Obrotro.Utility;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using WinUIEx;

using Window = Microsoft.UI.Xaml.Window;

namespace Obrotro.EngineUI.App
{
    internal partial class MultiMonitorPopupNotificationViewModel : ObservableObject
    {
        /// <summary>
        /// These strings are written to DesktopSettings.MultiMonitor_NotificationAction and matched
        /// back in Session_DisplayChanged. Renaming a value makes stored choices fall through to
        /// the default case, so the popup shows again.
        /// </summary>
        private static class NotificationActions
        {
            public const string ExtendToAllDisplays = "ExtendToAllDisplays";
            public const string CustomLayout = "CustomLayout";
            public const string ConfigureLater = "ConfigureLater";
        }

        [ObservableProperty]
        private double _x;

        [ObservableProperty]
        private double _y;

        [ObservableProperty]
        private double _width;

        [ObservableProperty]
        private double _height;

        [ObservableProperty]
        private bool _isActive = false;

        [ObservableProperty]
        private bool _isEnabled = true;

        public SessionViewModel Session;

        /// <summary>
        /// The scale comes from the popup window, so sizes are compared against the session bounds
        /// in scaled units.
        /// </summary>
        private double ScaledWidth => Width * WindowManagerHelper.GetRasterizationScale(App.MultiMonitorPopupNotificationWindow);
        private double ScaledHeight => Height * WindowManagerHelper.GetRasterizationScale(App.MultiMonitorPopupNotificationWindow);


        public MultiMonitorPopupNotificationViewModel(SessionViewModel session)
        {
            Session = session;
            // This subscription is removed only by Close, not by CloseWindow.
            Session.DisplayChanged += Session_DisplayChanged;
            PropertyChanged += MultiMonitorPopupNotificationViewModel_PropertyChanged;
        }

        #region Public Methods

        public void CreateWindow()
        {
            if (App.MultiMonitorPopupNotificationWindow != null)
                return;

            // IsActive is set before the window exists, so WindowManagerHelper is notified first.
            IsActive = true;

            App.MultiMonitorPopupNotificationWindow = new MultiMonitorPopupNotificationWindow(this);
        }
        internal void CloseWindow()
        {
            App.MultiMonitorPopupNotificationWindow?.Destroy();
            App.MultiMonitorPopupNotificationWindow = null;
            IsActive = false;
        }

        public void Close()
        {
            Session.DisplayChanged -= Session_DisplayChanged;
            CloseWindow();
        }

        private void Session_DisplayChanged(object sender, DisplayChangedEventArgs args)
        {
            // Abort if multi-monitor support disabled
            if (!App.GlobalSettings.IsMultiMonitorSupportEnabled())
                return;

            // Only display multi-monitor notification window when the display count increases to at least 2
            var oldDisplayCount = args?.OldDisplayCount ?? 0;
            // With null args, the old count is 0 and the new count is queried, so any state with
            // two or more displays counts as an increase. Unlike the custom layout view model, a
            // reported new count of 0 is used as is and not re-queried.
            var newDisplayCount = args?.NewDisplayCount ?? DisplayHelper.GetDisplayCount();

            // For example, 1 to 2 and 2 to 3 go on to the action, while 3 to 2 and 2 to 2 close
            // any popup that is still open.
            if (newDisplayCount <= oldDisplayCount || newDisplayCount < 2)
            {
                CloseWindow();
            }
            else
            {
                // If a window is already activated, there's nothing to do for this display change event;
                // otherwise, take action if a remembered action has been previously defined, or show
                // the window to prompt user for next action.
                if (App.MultiMonitorPopupNotificationWindow != null)
                    return;

                // Null desktop settings or an unrecognized stored value reach the default case and
                // show the popup.
                switch (App.DesktopSettings?.MultiMonitor_NotificationAction)
                {
                    case NotificationActions.ExtendToAllDisplays:
                        OnExtendToAllDisplaysClicked();
                        break;
                    case NotificationActions.CustomLayout:
                        OnCustomLayoutClicked();
                        break;
                    // A stored ConfigureLater suppresses the popup entirely and runs no action.
                    case NotificationActions.ConfigureLater:
                        break;
                    default:
                        CreateWindow();
                        break;
                }
            }
        }

        private void MultiMonitorPopupNotificationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsActive):
                    WindowManagerHelper.OnViewModelPropertyChanged(sender, args);
                    break;
            }
        }

        public void Move(double x, double y)
        {
            double scaledWidth = ScaledWidth;
            double scaledHeight = ScaledHeight;

            // Don't allow hint to go off the left or right edge of the session
            if (x < Session.X)
                x = Session.X;
            // A popup wider than the session is pushed left of Session.X by this second clamp.
            if (x + scaledWidth > Session.X + Session.Width)
                x = Session.X + Session.Width - scaledWidth;

            // Don't allow hint to go off the top or bottom edge of the session
            if (y < Session.Y)
                y = Session.Y;
            if (y + scaledHeight > Session.Y + Session.Height)
                y = Session.Y + Session.Height - scaledHeight;

            X = x;
            Y = y;

            // Move the window
            App.MultiMonitorPopupNotificationWindow?.Move(X, Y);
        }

        public void Recenter()
        {
            Rectangle sessionBounds = Session.GetBounds();

            Rectangle recenterBounds;

            // Determine which display the toolbar window is on       
            if (DisplayHelper.GetDisplayRectFromPoint((int)Session.Toolbar.X, (int)Session.Toolbar.Y, out Rectangle displayRect) && sessionBounds.Contains(displayRect))
            {
                // Use this display's boundary as the area to recenter the hint, provided that it is fully contained within the session boundary
                recenterBounds = displayRect;
            }
            else
            {
                // Use the entire session boundary
                recenterBounds = sessionBounds;
            }

            // Integer halving of the Rectangle width truncates. For example, a session at X 0 with
            // width 1921 centers at 960, not 960.5.
            double newX = recenterBounds.X + (recenterBounds.Width / 2) - (ScaledWidth / 2);
            double newY = recenterBounds.Y + (recenterBounds.Height / 2) - (ScaledHeight / 2);

            Move(newX, newY);
        }

        /// <summary>
        /// rememberAction defaults to false, so the replays from Session_DisplayChanged do not
        /// rewrite the stored choice; only a caller that passes true records it.
        /// </summary>
        internal void OnExtendToAllDisplaysClicked(bool rememberAction = false)
        {
            if (rememberAction && App.DesktopSettings != null)
                App.DesktopSettings.MultiMonitor_NotificationAction = NotificationActions.ExtendToAllDisplays;

            // The toolbar's command is run with a null parameter.
            Session.Toolbar.MultiMonitorExtendToAllDisplaysClickedCommand.Execute(null);
        }

        internal void OnCustomLayoutClicked(bool rememberAction = false)
        {
            if (rememberAction && App.DesktopSettings != null)
                App.DesktopSettings.MultiMonitor_NotificationAction = NotificationActions.CustomLayout;

            // ApplyLayout returns false when no valid nonzero layout is saved. In that case the
            // layout window is opened so the user can define one.
            if (Session.MultiMonitorCustomLayout.ApplyLayout() == false)
            {
                // No layout defined, launch the custom layout window
                if (App.MultiMonitorCustomLayoutWindow == null)
                    Session.MultiMonitorCustomLayout.CreateWindow();

                // CreateWindow assigns the window whenever none exists, so Show reaches it after
                // the creation step above.
                App.MultiMonitorCustomLayoutWindow?.Show();
            }
        }

        internal void OnConfigureLaterClicked(bool rememberAction = false)
        {
            if (rememberAction && App.DesktopSettings != null)
                App.DesktopSettings.MultiMonitor_NotificationAction = NotificationActions.ConfigureLater;

            // Choosing to configure later runs no layout change; it only points the user to the
            // toolbar through a teaching tip.
            Session.Toolbar.ShowMultiMonitorTeachingTip();
        }
        #endregion
    }
}
