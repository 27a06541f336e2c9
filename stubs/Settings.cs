// Stands in for the maker's settings library (namespace Obrotro.Settings.Library), which no package
// registry serves. Only the members the app uses. All settings live in one JSON file under the
// user's local application data (SettingsFile.FilePath); a missing file gives the defaults.
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Obrotro.Utility;

namespace Obrotro.Settings.Library;

/// <summary>
/// How a maximized session uses the displays; the value is posted as UI2ENG_Maximize's wParam.
/// </summary>
public enum FullscreenMode
{
    FullScreen = 0,
    ExtendToAllDisplays = 1,
    CustomLayout = 2,
}

public enum DesktopMode
{
    Windowed = 0,
    Fullscreen = 1,
}

/// <summary>
/// A setting's new value.
/// </summary>
public sealed class SettingsChangedEventArgs<T>(T value) : EventArgs
{
    public T Value { get; } = value;
}

/// <summary>
/// A feature switch; on unless the settings file turns it off.
/// </summary>
public sealed class FeatureFlag
{
    public bool IsEnabled { get; internal set; } = true;
}

/// <summary>
/// The feature switches, set from the settings file by <see cref="SettingsFile.Load"/>.
/// </summary>
public static class FeatureFlags
{
    public static FeatureFlag ConnectionStrengthIndicator { get; } = new();
    public static FeatureFlag ConnectionStrengthIndicatorNotification { get; } = new();
}

/// <summary>
/// The displays a session spans in the custom multi-monitor layout. The default is empty.
/// </summary>
public readonly struct MultiMonitorCustomLayout
{
    public MultiMonitorCustomLayout(IEnumerable<DisplayInfo> displays) => Displays = displays?.ToList();

    public static MultiMonitorCustomLayout Empty => default;

    [JsonInclude]
    public IReadOnlyList<DisplayInfo> Displays { get; private init; }

    [JsonIgnore]
    public bool IsEmpty => Displays == null || Displays.Count == 0;

    /// <summary>
    /// A layout is valid when its displays fill their union rectangle exactly: no gaps, no overlaps.
    /// </summary>
    public bool IsValid()
    {
        if (IsEmpty)
            return false;

        Rectangle union = Displays.Skip(1).Aggregate(Displays[0].Bounds, (rect, display) => Rectangle.Union(rect, display.Bounds));
        long area = Displays.Sum(display => (long)display.Bounds.Width * display.Bounds.Height);
        return (long)union.Width * union.Height == area;
    }

    /// <summary>
    /// Sets bit (Id - 1) for each display; fails for an Id outside 1..32.
    /// </summary>
    public bool TryEncode(out uint mask)
    {
        mask = 0;
        foreach (DisplayInfo display in Displays ?? [])
        {
            if (display.Id < 1 || display.Id > 32)
            {
                mask = 0;
                return false;
            }

            mask |= 1u << (display.Id - 1);
        }

        return true;
    }
}

/// <summary>
/// Settings that hold for every session.
/// </summary>
public sealed class GlobalSettings
{
    public ToolbarOptions Toolbar { get; set; } = new();

    public bool DesktopLockMode { get; set; }

    public bool FullscreenSupport { get; set; } = true;

    public bool MultiMonitorSupport { get; set; } = true;
}

/// <summary>
/// The toolbar's options by name ("Lock", "Disconnect", "Preferences", "Usb", "Connection"); an
/// option not listed is on.
/// </summary>
public sealed class ToolbarOptions
{
    public Dictionary<string, bool> Options { get; set; } = [];

    public bool IsOptionEnabled(string name) => Options.GetValueOrDefault(name, true);
}

public static class GlobalSettingsExtensions
{
    public static bool IsFullscreenSupportEnabled(this GlobalSettings settings) => settings.FullscreenSupport;

    public static bool IsMultiMonitorSupportEnabled(this GlobalSettings settings) => settings.MultiMonitorSupport;
}

/// <summary>
/// Desktop session settings: the desktop mode and the toolbar's state in each mode.
/// </summary>
public sealed class DesktopSettings
{
    private DesktopMode _desktopMode;

    public event EventHandler<SettingsChangedEventArgs<DesktopMode>> DesktopModeChanged;

    public DesktopMode DesktopMode
    {
        get => _desktopMode;
        set
        {
            if (_desktopMode == value)
                return;

            _desktopMode = value;
            DesktopModeChanged?.Invoke(this, new(value));
        }
    }

    public Visibility Toolbar_Visibility { get; set; } = Visibility.Visible;

    public DockPosition Toolbar_Fullscreen_DockPosition { get; set; } = DockPosition.Top;
    public Orientation Toolbar_Fullscreen_Orientation { get; set; } = Orientation.Horizontal;
    public SettingValue<Point>? Toolbar_Fullscreen_Position { get; set; }
    public SettingValue<Rectangle>? Toolbar_Fullscreen_Container { get; set; }

    public DockPosition Toolbar_Windowed_DockPosition { get; set; } = DockPosition.Top;
    public Orientation Toolbar_Windowed_Orientation { get; set; } = Orientation.Horizontal;
    public SettingValue<Point>? Toolbar_Windowed_Position { get; set; }
    public SettingValue<Rectangle>? Toolbar_Windowed_Container { get; set; }

    /// <summary>
    /// The remembered answer to the multi-monitor prompt; null when none.
    /// </summary>
    public string MultiMonitor_NotificationAction { get; set; }
}

/// <summary>
/// One stored value; the app sets it as <c>new(value)</c> and reads it as the value itself.
/// </summary>
public readonly record struct SettingValue<T>(T Value) where T : struct
{
    public static implicit operator T(SettingValue<T> setting) => setting.Value;
}

/// <summary>
/// Settings of this particular desktop.
/// </summary>
public sealed class PerDesktopSettings
{
    public FullscreenMode FullscreenMode { get; set; } = FullscreenMode.FullScreen;

    public MultiMonitorCustomLayout MultiMonitorCustomLayout { get; set; }
}

/// <summary>
/// The one settings file: <c>var file = SettingsFile.Load();</c> at start, then
/// <c>file.Save();</c> (or <c>new SettingsFile { Global = ..., Desktop = ..., PerDesktop = ... }.Save()</c>) at exit.
/// </summary>
public sealed class SettingsFile
{
    public static string FilePath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obrotro", "EngineUI", "Settings.json");

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

    public GlobalSettings Global { get; set; } = new();

    public DesktopSettings Desktop { get; set; } = new();

    public PerDesktopSettings PerDesktop { get; set; } = new();

    /// <summary>
    /// Feature switches by <see cref="FeatureFlags"/> member name; a switch not listed is on.
    /// </summary>
    public Dictionary<string, bool> Features { get; set; } = [];

    /// <summary>
    /// Reads the file (the defaults when it does not exist) and sets <see cref="FeatureFlags"/> from it.
    /// </summary>
    public static SettingsFile Load()
    {
        SettingsFile file = File.Exists(FilePath) ? JsonSerializer.Deserialize<SettingsFile>(File.ReadAllText(FilePath), JsonOptions) : new();
        FeatureFlags.ConnectionStrengthIndicator.IsEnabled = file.Features.GetValueOrDefault(nameof(FeatureFlags.ConnectionStrengthIndicator), true);
        FeatureFlags.ConnectionStrengthIndicatorNotification.IsEnabled = file.Features.GetValueOrDefault(nameof(FeatureFlags.ConnectionStrengthIndicatorNotification), true);
        return file;
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, JsonOptions));
    }
}
