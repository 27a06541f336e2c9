/*
 * Draws each display as a tappable panel on a canvas scaled to the union of all display bounds,
 * and lets the user toggle panels to build a custom multi-monitor layout. Two dictionaries hold
 * the state: _displayLayout keeps each panel's display and its stored selection, and
 * _pendingActions holds only the panels whose selection now differs from that. GetSelectedLayout
 * merges the two, and the result drives validation, the Apply button and the applied layout. Reset
 * rebuilds everything from the stored layout, while Apply closes the window before queuing the
 * layout change.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro.Settings.Library;
using Obrotro.Utility;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Windows.Foundation;
using Windows.System;

namespace Obrotro.EngineUI.App;

internal sealed partial class MultiMonitorCustomLayoutControl : UserControl, IComponentConnector
{
    public MultiMonitorCustomLayoutViewModel ViewModel;
    
    /// <summary>
    /// Baseline per panel: the display it draws and whether the stored layout selected it when the
    /// panel was built; taps never change these values.
    /// </summary>
    private readonly Dictionary<FrameworkElement, (DisplayInfo display, bool selected)> _displayLayout;
    /// <summary>
    /// Holds only toggles that differ from the baseline, so a non-empty dictionary means there are
    /// unapplied changes.
    /// </summary>
    private readonly Dictionary<FrameworkElement, bool> _pendingActions;
    
    public MultiMonitorCustomLayoutControl()
    {
        InitializeComponent();
        
        ViewModel = App.SessionViewModel.MultiMonitorCustomLayout;
        
        _displayLayout = [];
        
        // Panel Id -> Selected
        _pendingActions = [];

        Loaded += MultiMonitorCustomLayoutControl_Loaded;
    }
    
    #region Handlers
    
    /// <summary>
    /// Maps screen coordinates to canvas coordinates and sets the canvas height to keep the
    /// layout's aspect ratio. Example: displays at (-1920,0,1920,1080) and (0,0,2560,1440) give a
    /// union of (-1920,0,4480,1440); a canvas 448 wide becomes 144 high with scale 0.1 and
    /// translateX 1920, so the panels start at left 0 and 192.
    /// </summary>
    private void DisplayLayoutToCanvasUI(
        IEnumerable<DisplayInfo> displays,
        out double translateX,
        out double translateY,
        out double scaleX,
        out double scaleY)
    {
        var unionRect = System.Drawing.Rectangle.Empty;

        foreach (var display in displays)
        {
            // The first display seeds the union, because a union with the empty rectangle at (0,0)
            // would stretch it to include the origin.
            unionRect = unionRect == System.Drawing.Rectangle.Empty ? display.Bounds : System.Drawing.Rectangle.Union(unionRect, display.Bounds);
        }

        var layoutAspectRatio = unionRect.Width * 1.0 / unionRect.Height;

        _LayoutCanvas.Height = _LayoutCanvas.Width / layoutAspectRatio;

        scaleX = _LayoutCanvas.Width / unionRect.Width;
        scaleY = _LayoutCanvas.Height / unionRect.Height;
        
        // Shifts the union's top-left corner to the canvas origin.
        translateX = unionRect.X != 0 ? -unionRect.X : 0;
        translateY = unionRect.Y != 0 ? -unionRect.Y : 0;
    }

    /// <summary>
    /// Builds the display panels from the current displays and the stored layout.
    /// </summary>
    private void UpdateDisplayLayout()
    {
        var displays = DisplayHelper.GetDisplayLayout();
        
        var selectedLayout = ViewModel.GetCurrentLayout();
        
        DisplayLayoutToCanvasUI(displays, out var translateX, out var translateY, out var scaleX, out var scaleY);

        foreach (var display in displays)
        {
            var bounds = display.Bounds;

            // Display panel
            var stackPanel = new StackPanel
            {
                Width = bounds.Width * scaleX,
                Height = bounds.Height * scaleY,
                IsTapEnabled = true
            };

            stackPanel.Tapped += Display_Tapped;

            // Translation is applied in screen units, before scaling.
            Canvas.SetLeft(stackPanel, (bounds.X + translateX) * scaleX);
            Canvas.SetTop(stackPanel, (bounds.Y + translateY) * scaleY);

            _LayoutCanvas.Children.Add(stackPanel);

            // Display ID
            var textBlock = new TextBlock {Text = display.Id.ToString()};
                
            // Compute dimensions
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                
            // CenterTextBlock
            textBlock.Margin = new Thickness(
                0,
                stackPanel.Height / 2 - textBlock.DesiredSize.Height / 2,
                0, 0);

            stackPanel.Children.Add(textBlock);

            // A layout with null Displays counts as selecting nothing.
            var selected = selectedLayout.Displays?.Any(x => x.Id == display.Id) == true;
            
            SelectDisplayPanel(stackPanel, selected);
            
            _displayLayout.Add(stackPanel, (display, selected));
        }
        
        var isValidLayout = selectedLayout.IsValid();

        _ApplyButton.IsEnabled = isValidLayout;
        
        // The warning shows only for a non-empty layout that fails validation.
        ViewModel.InvalidLayoutVisibility = (isValidLayout || selectedLayout.IsEmpty) ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Unhooks the tap handlers and drops all panels and pending toggles; it must run before
    /// UpdateDisplayLayout, or the canvas and dictionary would keep the old panels.
    /// </summary>
    private void ClearDisplayLayout()
    {
        foreach (var displayPanel in _displayLayout.Keys)
        {
            displayPanel.Tapped -= Display_Tapped;
        }
        
        _displayLayout.Clear();
        _pendingActions.Clear();
        _LayoutCanvas.Children.Clear();
    }
    
    #endregion
    
    #region Event handlers

    private void MultiMonitorCustomLayoutControl_Loaded(object sender, RoutedEventArgs e)
    {
        // UpdateDisplayLayout then enables Apply if the stored layout is valid; Reset stays off
        // until a toggle is made.
        _ApplyButton.IsEnabled = false;
        _ResetButton.IsEnabled = false;

        UpdateDisplayLayout();
    }

    private void Display_Tapped(object sender, TappedRoutedEventArgs e)
    {
        // Taps do nothing while the session does not allow resizing.
        if (!ViewModel.Session.IsResizingEnabled)
            return;
        
        if (sender is not StackPanel displayPanel || 
            !_displayLayout.TryGetValue(displayPanel, out var value))
            return;
        
        // In case of consecutive clicks, undo his latest action
        var selected = _pendingActions.Remove(displayPanel) ? value.selected : !value.selected;
        
        // With a baseline of false, the first tap gives true and records it; a second tap removes
        // that entry and gives false, which matches the baseline, so nothing is re-added.
        if (selected != value.selected)
        {
            _pendingActions.Add(displayPanel, selected);
        }

        SelectDisplayPanel(displayPanel, selected);

        var selectedLayout = GetSelectedLayout();
        var isValidLayout = selectedLayout.IsValid();

        _ApplyButton.IsEnabled = isValidLayout;
        // Reset is enabled only while at least one toggle is pending.
        _ResetButton.IsEnabled = _pendingActions.Count > 0;
        ViewModel.InvalidLayoutVisibility = (isValidLayout || selectedLayout.IsEmpty) ? Visibility.Collapsed : Visibility.Visible;
    }

    private void SelectDisplayPanel(StackPanel displayPanel, bool selected)
    {
        // Styles come from the canvas resources by key, and the cast expects each key to be
        // present.
        displayPanel.Style = (Style)_LayoutCanvas.Resources[selected ? "DisplayPanelSelected" : "DisplayPanel"];
        var textBlock = displayPanel.Children.FirstOrDefault() as TextBlock;

        if (textBlock != null)
        {
            textBlock.Style = (Style)_LayoutCanvas.Resources[selected ? "DisplayLabelSelected" : "DisplayLabel"];
        }
    }

    /// <summary>
    /// Each panel's effective selection is its pending toggle if it has one, otherwise its
    /// baseline.
    /// </summary>
    private MultiMonitorCustomLayout GetSelectedLayout()
        => new (_displayLayout
            .Where(x => _pendingActions.TryGetValue(x.Key, out var pendingAction) ? pendingAction : x.Value.selected)
            .Select(x => x.Value.display));

    private void LearnMoreClicked(object sender, RoutedEventArgs e)
    {
        _TipLearnMore.IsOpen = true;
    }

    private async void SystemPreferencesClicked(object sender, RoutedEventArgs e)
    {
        // Opens the system display settings page through the ms-settings URI scheme.
        await Launcher.LaunchUriAsync(new Uri("ms-settings:display"));
    }
    
    [RelayCommand]
    private void ApplyClicked()
    {
        _ApplyButton.IsEnabled = false;
        _ResetButton.IsEnabled = false;

        // The layout is captured before the window closes.
        var selectedLayout = GetSelectedLayout();
        
        // Will release resources (before the delayed task)
        ViewModel.CloseWindow();

        // ApplyLayout is queued on the dispatcher, so it runs after this handler returns and after
        // CloseWindow.
        DispatcherQueue.TryEnqueue(() => ViewModel.ApplyLayout(selectedLayout));
    }
    
    [RelayCommand]
    internal void ResetClicked()
    {
        _ApplyButton.IsEnabled = false;
        _ResetButton.IsEnabled = false;

        // Discards pending toggles and rebuilds the panels from the stored layout.
        ClearDisplayLayout();
        UpdateDisplayLayout();
    }
    
    #endregion
}
