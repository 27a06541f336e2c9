/*
 * Code-behind for the session toolbar control. The constructor collects the toolbar buttons,
 * attaches the shared toolbar view model from App.SessionViewModel.Toolbar and hooks its
 * network-broken event so the connection-strength flyout is hidden. The devices and
 * switch-desktops menus are rebuilt from the view model's lists on every click, and menu clicks
 * are routed back into view model commands and methods. A set of converters maps dock position,
 * orientation and fullscreen mode to padding, sizes, flyout and tooltip placement, image URIs and
 * localized strings. The remaining members let callers open the connection-strength flyout,
 * refresh command enablement, query open flyouts and decide whether a pointer event near the pin
 * button should be ignored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.ApplicationModel.Resources;
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Obrotro.EngineUI.App
{
    internal sealed partial class ToolbarControl : UserControl
    {
        /// <summary>
        /// Not created here but taken from App.SessionViewModel.Toolbar, so this control acts on
        /// that shared toolbar state instead of owning its own.
        /// </summary>
        public ToolbarViewModel ViewModel;
        /// <summary>
        /// Fixed set of fourteen buttons that NotifyCommandExecutionEnabledChanged walks; a button
        /// left out of this list never has its CanExecute refreshed by that method.
        /// </summary>
        private readonly IReadOnlyList<Button> _ToolbarButtons;

        public  ToolbarControl()
        {
            // Must run before the list and handlers below, because the named _Button and
            // _MenuFlyout fields are only assigned by InitializeComponent.
            InitializeComponent();

            _ToolbarButtons = new List<Button>() { _Button_PinToolbar, _Button_HideToolbar, _Button_SwitchDesktops, _Button_CtrlAltDel, _Button_Shortcuts, _Button_Keyboard, _Button_Devices, _Button_Preferences, _Button_ConnectionStrength, _Button_MultiMonitor, _Button_Minimize, _Button_Fullscreen, _Button_Restore, _Button_Disconnect };

            ViewModel = App.SessionViewModel.Toolbar;
            ViewModel.OnNetworkBroken += OnNetworkBroken;

            // These two buttons get Click handlers because their menus are filled at click time
            // from the view model's current lists.
            _Button_SwitchDesktops.Click += Button_SwitchDesktops_Clicked;
            _Button_Devices.Click += Button_Devices_Clicked;
        }

        /// <summary>
        /// Puts 8 units of padding on the edge the toolbar is docked to, e.g. Left gives
        /// Thickness(8,0,0,0); any other dock value gives zero padding.
        /// </summary>
        private Thickness ConvertDockPositionToToolbarPadding(Microsoft.UI.Xaml.Automation.DockPosition position)
        {
            return position switch
            {
                DockPosition.Top => new Thickness(0, 8, 0, 0),
                DockPosition.Bottom => new Thickness(0, 0, 0, 8),
                DockPosition.Left => new Thickness(8, 0, 0, 0),
                DockPosition.Right => new Thickness(0, 0, 8, 0),
                _ => new Thickness(),
            };
        }

        /// <summary>
        /// NaN leaves horizontal buttons auto-sized to their content, while vertical layout gives
        /// every button the same width of 100.
        /// </summary>
        private double ConvertOrientationToButtonWidth(Orientation orientation)
        {
            return orientation switch
            {
                Orientation.Horizontal => double.NaN,
                Orientation.Vertical => 100,
                _ => double.NaN,
            };
        }

        /// <summary>
        /// Coordinates 1 to 4 give 0, 8, 0, 68 when horizontal and 8, 0, 94, 0 when vertical, so
        /// the non-zero values swap places as orientation flips; any other coordinate or
        /// orientation returns 0.
        /// </summary>
        private double ConvertOrientationToLineCoordinate(int coordinate, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return coordinate switch
                {
                    1 => 0,
                    2 => 8,
                    3 => 0,
                    4 => 68,
                    _ => 0,
                };
            }
            else if (orientation == Orientation.Vertical)
            {
                return coordinate switch
                {
                    1 => 8,
                    2 => 0,
                    3 => 94,
                    4 => 0,
                    _ => 0,
                };
            }

            return 0;
        }

        /// <summary>
        /// Opens the flyout on the side facing away from the docked edge, e.g. a Top-docked toolbar
        /// opens menus below; unmatched values also open below.
        /// </summary>
        private FlyoutPlacementMode ConvertDockPositionToFlyoutPosition(Microsoft.UI.Xaml.Automation.DockPosition dockPosition)
        {
            return dockPosition switch
            {
                DockPosition.Top => FlyoutPlacementMode.Bottom,
                DockPosition.Bottom => FlyoutPlacementMode.Top,
                DockPosition.Left => FlyoutPlacementMode.Right,
                DockPosition.Right => FlyoutPlacementMode.Left,
                _ => FlyoutPlacementMode.Bottom,
            };
        }

        /// <summary>
        /// Top/Bottom docking gives a 64-wide gripbar and Left/Right a 32-wide one;
        /// ConvertDockPositionToGripbarHeight swaps these, so a side-docked gripbar is 32 by 64.
        /// </summary>
        private double ConvertDockPositionToGripbarWidth(Microsoft.UI.Xaml.Automation.DockPosition dockPosition)
        {
            return dockPosition switch
            {
                DockPosition.Top => 64,
                DockPosition.Bottom => 64,
                DockPosition.Left => 32,
                DockPosition.Right => 32,
                _ => 64,
            };
        }

        private double ConvertDockPositionToGripbarHeight(Microsoft.UI.Xaml.Automation.DockPosition dockPosition)
        {
            return dockPosition switch
            {
                DockPosition.Top => 32,
                DockPosition.Bottom => 32,
                DockPosition.Left => 64,
                DockPosition.Right => 64,
                _ => 32,
            };
        }

        /// <summary>
        /// The file name combines edge and pointer state, e.g. Right with the pointer over it gives
        /// view_toolbar_right_hover.svg; unmatched dock values use the top images.
        /// </summary>
        private Uri ConvertDockPositionToGripbarUriSource(Microsoft.UI.Xaml.Automation.DockPosition dockPosition, bool isPointerOver)
        {
            var state = isPointerOver ? "hover" : "normal";
            return dockPosition switch
            {
                DockPosition.Top => new Uri($"ms-appx:///Assets/Images/view_toolbar_top_{state}.svg"),
                DockPosition.Bottom => new Uri($"ms-appx:///Assets/Images/view_toolbar_bottom_{state}.svg"),
                DockPosition.Left => new Uri($"ms-appx:///Assets/Images/view_toolbar_left_{state}.svg"),
                DockPosition.Right => new Uri($"ms-appx:///Assets/Images/view_toolbar_right_{state}.svg"),
                _ => new Uri($"ms-appx:///Assets/Images/view_toolbar_top_{state}.svg")
            };
        }

        /// <summary>
        /// Same away-from-edge rule as the flyout mapping, but unmatched dock values place tooltips
        /// at the mouse instead of below.
        /// </summary>
        private PlacementMode ConvertDockPositionToTooltipPlacement(Microsoft.UI.Xaml.Automation.DockPosition dockPosition)
        {
            return dockPosition switch
            {
                DockPosition.Top => PlacementMode.Bottom,
                DockPosition.Bottom => PlacementMode.Top,
                DockPosition.Left => PlacementMode.Right,
                DockPosition.Right => PlacementMode.Left,
                _ => PlacementMode.Mouse,
            };
        }

        private string ConvertFullscreenModeToButtonText(Obrotro.Settings.Library.FullscreenMode mode) => ConvertFullscreenModeToStringResource(mode, "/Toolbar/text_fullscreen", "/Toolbar/text_extend");

        private string ConvertFullscreenModeToButtonTooltip(Obrotro.Settings.Library.FullscreenMode mode) => ConvertFullscreenModeToStringResource(mode, "/Toolbar/tooltip_fullscreen", "/Toolbar/tooltip_extend");

        /// <summary>
        /// Only FullScreen selects the fullscreen key; every other mode, including any added later,
        /// gets the extend key.
        /// </summary>
        private static string ConvertFullscreenModeToStringResource(Obrotro.Settings.Library.FullscreenMode mode, string fullscreenKey, string extendKey)
        {
            return mode switch
            {
                Obrotro.Settings.Library.FullscreenMode.FullScreen => ResourceHelper.GetString(fullscreenKey),
                _ => ResourceHelper.GetString(extendKey),
            };
        }

        /// <summary>
        /// Same two-way rule as the strings: FullScreen shows fullscreen.svg and every other mode
        /// shows extend.svg.
        /// </summary>
        private Uri ConvertFullscreenModeToSource(Obrotro.Settings.Library.FullscreenMode mode)
        {
            return mode switch
            {
                Obrotro.Settings.Library.FullscreenMode.FullScreen => new Uri($"ms-appx:///Assets/Images/fullscreen.svg"),
                _ => new Uri($"ms-appx:///Assets/Images/extend.svg"),
            };
        }

        /// <summary>
        /// Logs the click, asks the view model to refresh DeviceList, then rebuilds the flyout from
        /// it; clearing first keeps entries from piling up across clicks.
        /// </summary>
        private void Button_Devices_Clicked(object sender, RoutedEventArgs e)
        {
            ToolBarEventLogger.LogToolBarButtonClickEventToTap("Devices");

            //Fetch Devices
            ViewModel.FetchDeviceList();

            //Update UI
            _MenuFlyout_Devices.Items.Clear();

            if (ViewModel.DeviceList.Count > 0)
            {
                // With at least one device the menu reads: a manage-devices entry that runs the
                // preferences command, a separator, then one toggle per device.
                var viewTitleBarMenuitem = new MenuFlyoutItem();
                viewTitleBarMenuitem.Text = ResourceHelper.GetString("/Toolbar/text_managedevices");
                viewTitleBarMenuitem.Click +=
                (_,_) =>
                {
                    ViewModel.PreferencesClickedCommand.Execute(null);
                };
                _MenuFlyout_Devices.Items.Add(viewTitleBarMenuitem);

                var sep = new MenuFlyoutSeparator();
                _MenuFlyout_Devices.Items.Add(sep);

                // Each lambda captures that iteration's device, so a click reports the Id of the
                // item clicked; checked and enabled state are copied once and only change on the
                // next rebuild.
                foreach (DeviceItem device in ViewModel.DeviceList)
                {
                    var menuItem = new ToggleMenuFlyoutItem();
                    menuItem.Text = device.Name;
                    menuItem.IsChecked = device.IsChecked;
                    menuItem.IsEnabled = device.IsEnabled;

                    menuItem.Click +=
                    (_,_) =>
                    {
                        ViewModel.OnDeviceClicked(device.Id);
                    };

                    _MenuFlyout_Devices.Items.Add(menuItem);
                }
            }
            else
            {
                // With no devices a single disabled placeholder is shown, so the flyout is never
                // empty.
                var menuItem = new MenuFlyoutItem();
                menuItem.Text = ResourceHelper.GetString("/Toolbar/text_nodevices");
                menuItem.IsEnabled = false;
                _MenuFlyout_Devices.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Lists every session from ViewModel.SessionList as a toggle item that runs
        /// SwitchDesktopsClickedCommand for it; the menu is cleared and refilled on each click.
        /// </summary>
        private unsafe void Button_SwitchDesktops_Clicked(object sender, RoutedEventArgs e)
        {
            ToolBarEventLogger.LogToolBarButtonClickEventToTap("DesktopSwitch");

            // Handle of this app's own session window, used below to mark the current session.
            nint self = App.SessionWindowHandle.Value;

            _MenuFlyout_SwitchDesktops.Items.Clear();

            foreach (var session in ViewModel.SessionList)
            {
                var menuItem = new ToggleMenuFlyoutItem
                {
                    Text = session.SessionTitle,
                    Icon = new ImageIcon
                    {
                        Source = new SvgImageSource
                        {
                            UriSource = new($"ms-appx:///Assets/Images/Shared/desktop.svg")
                        }
                    },
                };
                menuItem.Click +=
                (_,_) =>
                {
                    ViewModel.SwitchDesktopsClickedCommand.Execute(session);
                };

                // The entry for the current window is shown checked and disabled, so it cannot be
                // chosen as a switch target.
                if (session.WindowHandle == self)
                {
                    menuItem.IsEnabled = false;
                    menuItem.IsChecked = true;
                }

                _MenuFlyout_SwitchDesktops.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Passes through to the inner StackPanel, so changing it relays out the buttons directly.
        /// </summary>
        public Orientation Orientation
        {
            get => _StackPanel.Orientation;
            set => _StackPanel.Orientation = value;
        }

        /// <summary>
        /// Opening and closing the connection-strength flyout are forwarded to the indicator view
        /// model.
        /// </summary>
        private void OnFlyoutOpened(object sender, object args)
        {
            App.SessionViewModel.ConnectionStrengthIndicator.OnFlyoutOpened();
        }

        private void OnFlyoutClosed(object sender, object args)
        {
            App.SessionViewModel.ConnectionStrengthIndicator.OnFlyoutClosed();
        }
        /// <summary>
        /// Raised by the view model; closes the connection-strength flyout if it is showing.
        /// </summary>
        private void OnNetworkBroken(object sender, EventArgs args)
        {
            ConnectionStrengthIndicatorFlyout.Hide();
        }

        /// <summary>
        /// Opens the connection-strength flyout anchored to its button without a user click.
        /// </summary>
        public void ClickConnectionStrengthButton()
        {
            ConnectionStrengthIndicatorFlyout.ShowAt(_Button_ConnectionStrength);
        }

        public bool IsConnectionStrengthFlyoutShown()
        {
            return ConnectionStrengthIndicatorFlyout.IsOpen;
        }

        /// <summary>
        /// Raises CanExecuteChanged on each listed button whose Command is an IRelayCommand; other
        /// commands are skipped by the null result of the cast.
        /// </summary>
        internal void NotifyCommandExecutionEnabledChanged()
        {
            foreach (var button in _ToolbarButtons)
            {
                (button.Command as IRelayCommand)?.NotifyCanExecuteChanged();
            }
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Reads and writes the pin button's IsHitTestVisible, so turning it off stops the button
        /// from receiving pointer input.
        /// </summary>
        internal bool PinToolbarPointerEventsEnabled
        {
            get => _Button_PinToolbar.IsHitTestVisible;
            set => _Button_PinToolbar.IsHitTestVisible = value;
        }

        /// <summary>
        /// Returns false while the pin button is hit-testable; otherwise true only when the pointer
        /// is outside the button both by the event point and by the cursor position.
        /// </summary>
        internal bool ShouldIgnorePointerEvent(Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (PinToolbarPointerEventsEnabled)
            {
                //Do not ignore the event if PinToolbarPointerEventsEnabled
                //because the IsHitTestVisible is not reflecting the real
                //position and size of _Button_PinToolbar
                return false;
            }

            // Point relative to this control; with no point the event is ignored at once.
            var position = e.GetCurrentPoint(this)?.Position;

            //if not pointing on the button
            if (!position.HasValue)
            {
                return true;
            }

            // Button size is scaled to raster pixels, e.g. a 32x32 button at scale 1.5 gives a
            // 48x48 region from (0,0).
            var scale = WindowManagerHelper.GetRasterizationScale(App.ToolbarWindow);

            //calculate the button region
            var bounds = new Rect(0, 0, _Button_PinToolbar.ActualSize.X * scale, _Button_PinToolbar.ActualSize.Y * scale);

            bool contains;

            //get real mouse position
            if (!PInvoke.GetCursorPos(out var point_relative_to_virtualized_screen))
            {
                // If the cursor position cannot be read, falls back to the button's own
                // IsPointerOver state.
                contains = _Button_PinToolbar.IsPointerOver;
            }
            else
            {
                //use the new position to detect if the user is pointing to the button
                contains = new Rect(this.ViewModel.X, this.ViewModel.Y,
                    _Button_PinToolbar.ActualSize.X * scale,
                    _Button_PinToolbar.ActualSize.Y * scale).Contains(
                        new Point(
                            point_relative_to_virtualized_screen.X,
                         point_relative_to_virtualized_screen.Y));
            }

            //only ignore the event if:
            //1. current point is not on the pin toolbar button (origin around 0,0)
            //2. the new position (adjusted) is not around the pin toolbar button
            return !bounds.Contains(position.Value) && !contains;
        }

        /// <summary>
        /// Whether any of the toolbar's flyouts or menus is open.
        /// </summary>
        internal bool HasOpenFlyout
        {
            // Checks five flyouts; a new toolbar flyout must be added here to be counted.
            get => _MenuFlyout_SwitchDesktops.IsOpen || _MenuFlyout_Shortcuts.IsOpen || _MenuFlyout_Devices.IsOpen || ConnectionStrengthIndicatorFlyout.IsOpen || _MenuFlyout_MultiMonitor.IsOpen;
        }
    }
}
