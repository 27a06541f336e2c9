/*
 * Backs the multi-monitor custom layout window. It keeps the window's position and size as
 * observable properties and holds the single window instance in
 * App.MultiMonitorCustomLayoutWindow, creating and destroying it as needed. Move and Recenter keep
 * the window inside the session bounds. When the session's displays change, the window closes if
 * fewer than two displays remain and is reset otherwise. ApplyLayout encodes a layout as a
 * bitmask, posts it to the session window and saves it with the fullscreen mode in the per-desktop
 * settings. Close must be called to detach the DisplayChanged handler that the constructor
 * attaches.
 */
using Obrotro.Settings.Library;
using Obrotro.Utility;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using Windows.Graphics;

using WinUIWindow = Microsoft.UI.Xaml.Window;

namespace Obrotro.EngineUI.App
{
    internal partial class MultiMonitorCustomLayoutViewModel : ObservableObject
    {
        [ObservableProperty]
        private double _x;

        [ObservableProperty]
        private double _y;

        [ObservableProperty]
        private double _width;

        [ObservableProperty]
        private double _height;

        [ObservableProperty]
        private Visibility _invalidLayoutVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private bool _isActive = false;

        [ObservableProperty]
        private bool _isEnabled = true;

        public SessionViewModel Session;

        public MultiMonitorCustomLayoutViewModel(SessionViewModel session)
        {
            Session = session;
            // Only Close removes this subscription; CloseWindow leaves it, so the view model keeps
            // reacting to display changes after its window is gone.
            Session.DisplayChanged += Session_DisplayChanged;
            PropertyChanged += MultiMonitorCustomLayoutViewModel_PropertyChanged;
        }

        #region Private Methods

        /// <summary>
        /// Width and Height are multiplied by the window's rasterization scale before Move compares
        /// them with the session bounds. For example, a width of 400 at scale 1.5 gives 600.
        /// </summary>
        private double ScaledWidth => Width * WindowManagerHelper.GetRasterizationScale(App.MultiMonitorCustomLayoutWindow);
        private double ScaledHeight => Height * WindowManagerHelper.GetRasterizationScale(App.MultiMonitorCustomLayoutWindow);
        #endregion

        #region Public Methods

        public void CreateWindow()
        {
            // At most one window exists at a time. A repeated call leaves both the window and
            // IsActive as they are.
            if (App.MultiMonitorCustomLayoutWindow != null)
                return;

            // IsActive is raised before the window is constructed, so the PropertyChanged handler
            // forwards the change to WindowManagerHelper before the window exists.
            IsActive = true;

            App.MultiMonitorCustomLayoutWindow = new MultiMonitorCustomLayoutWindow(this);
        }

        internal void CloseWindow()
        {
            // This also works when no window is open: Destroy is skipped and IsActive still
            // becomes false.
            App.MultiMonitorCustomLayoutWindow?.Destroy();
            App.MultiMonitorCustomLayoutWindow = null;
            IsActive = false;
        }

        public void Close()
        {
            Session.DisplayChanged -= Session_DisplayChanged;
            CloseWindow();
        }

        private void Session_DisplayChanged(object sender, DisplayChangedEventArgs args)
        {
            // Close the window if number of displays after change is now smaller than 2.
            var newDisplayCount = args?.NewDisplayCount > 0 ? args.NewDisplayCount : DisplayHelper.GetDisplayCount();

            // The count comes from the event args, or from DisplayHelper when the args are null or
            // report zero or less.
            if (newDisplayCount < 2)
            {
                CloseWindow();
            }
            else
            {
                // Reset window layout
                App.MultiMonitorCustomLayoutWindow?.Reset();
            }
        }

        private void MultiMonitorCustomLayoutViewModel_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsActive):
                    // Only IsActive changes are forwarded; position and size changes are ignored
                    // here.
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
            // The left edge is clamped first and the right edge second. For example, with
            // Session.X 0, Session.Width 1000, a scaled width of 300 and x 900, the sum 1200
            // exceeds 1000, so x becomes 700. A window wider than the session ends up left of
            // Session.X.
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
            App.MultiMonitorCustomLayoutWindow?.Move(X, Y);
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

            // Rectangle fields are ints, so the halved width is truncated. For example, a display
            // at X 1920 with width 1920 and a scaled width of 600 gives 1920 + 960 - 300 = 2580.
            double newX = recenterBounds.X + (recenterBounds.Width / 2) - (ScaledWidth / 2);
            double newY = recenterBounds.Y + (recenterBounds.Height / 2) - (ScaledHeight / 2);

            Move(newX, newY);
        }

        internal MultiMonitorCustomLayout GetCurrentLayout()
        {
            // Missing per-desktop settings, or a saved layout that fails IsValid, both yield
            // Empty.
            MultiMonitorCustomLayout layout = App.PerDesktopSettings?.MultiMonitorCustomLayout ?? MultiMonitorCustomLayout.Empty;

            return layout.IsValid() ? layout : MultiMonitorCustomLayout.Empty;
        }

        internal bool ApplyLayout(MultiMonitorCustomLayout layout = default)
        {
            if (layout.IsEmpty)
                layout = GetCurrentLayout();

            // The method returns false with no side effects when encoding fails or gives a zero
            // mask. The notification view model treats this as "no layout defined".
            if (!layout.TryEncode(out uint layoutMask) || layoutMask == 0)
                return false;

            // Prevent session resizing while applying the layout
            Session.Toolbar.DisableSessionResizing(5 * 1000);

            // A result of true only means a nonzero mask was handed to CollapseAndExecute; it does
            // not confirm the layout took effect.
            Session.Toolbar.CollapseAndExecute(() =>
            {
                // The fullscreen mode goes in the first message parameter and the layout mask in
                // the second.
                WindowMessageComm.PostMessage(App.SessionWindowHandle, WindowMessageType.UI2ENG_Maximize, (nuint)FullscreenMode.CustomLayout, (IntPtr)layoutMask);

                if (App.PerDesktopSettings != null)
                {
                    App.PerDesktopSettings.FullscreenMode = Obrotro.Settings.Library.FullscreenMode.CustomLayout;
                    // Saved, so the window reopens with it and ApplyLayout() applies it again.
                    App.PerDesktopSettings.MultiMonitorCustomLayout = layout;
                }

                Session.Toolbar.UpdateMultiMonitorOptions();
                Session.Toolbar.UpdateFullscreenRestoreButtons(true);
            });

            return true;
        }
        #endregion

        /// <summary>
        /// The generated CloseClickedCommand closes only the window and, unlike Close, keeps the
        /// DisplayChanged subscription.
        /// </summary>
        [RelayCommand]
        private void CloseClicked()
        {
            CloseWindow();
        }
    }
}
