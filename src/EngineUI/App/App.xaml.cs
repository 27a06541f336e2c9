using System.Globalization;
using System.Reflection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Obrotro.Settings.Library;
using Obrotro.Utility;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Obrotro.EngineUI.App;

/// <summary>
/// The toolbar process of one session. The engine starts it with
/// <c>-session:&lt;ccm session id&gt; -transactionid:&lt;text&gt; -parent:&lt;session window handle, hex&gt; -sessiontype:&lt;App|Desktop&gt;</c>
/// and then drives it through the messages of <see cref="CommWindow"/>.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// The launch arguments.
    /// </summary>
    internal static LaunchParameters Parameters;

    /// <summary>
    /// The engine's session window (the -parent argument), which the toolbar floats over.
    /// </summary>
    internal static HWND SessionWindowHandle;

    internal static SessionViewModel SessionViewModel;
    internal static CommWindow CommWindow;
    internal static ToolbarWindow ToolbarWindow;
    internal static MultiMonitorCustomLayoutWindow MultiMonitorCustomLayoutWindow;
    internal static MultiMonitorPopupNotificationWindow MultiMonitorPopupNotificationWindow;

    internal static GlobalSettings GlobalSettings;
    internal static DesktopSettings DesktopSettings;
    internal static PerDesktopSettings PerDesktopSettings;

    // Holds the three settings objects above, so saving it writes their changes.
    private static SettingsFile _settings;

    /// <summary>
    /// Does what the XAML-generated Main does (the build defines DISABLE_XAML_GENERATED_MAIN), after
    /// reading the launch arguments.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Parameters = LaunchParameters.Parse(args);
        SessionWindowHandle = new HWND((nint)Parameters.ParentId);

        WinRT.ComWrappersSupport.InitializeComWrappers();
        Start(p =>
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread()));
            new App();
        });
    }

    public App()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Creates the session's windows and tells the session window where to send its messages.
    /// </summary>
    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        Log.TraceInformation("Launched: [SessionId: {0}, TransactionId: {1}, Parent: {2:X}, SessionType: {3}]",
            Parameters.SessionId, Parameters.TransactionId, Parameters.ParentId, Parameters.SessionType);

        AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
        CCMResult result = NativeMethods.CCMInitialize($"{assembly.Name} {assembly.Version}");
        Log.TraceInformation("CCMInitialize: {0}", result);

        _settings = SettingsFile.Load();
        GlobalSettings = _settings.Global;
        DesktopSettings = _settings.Desktop;
        PerDesktopSettings = _settings.PerDesktop;

        // The constructor creates the comm window, Initialize the toolbar window.
        SessionViewModel = new SessionViewModel();
        // The engine reports the session's place only after UI2ENG_Started: start from the session
        // window's rectangle, so the toolbar's first placement and the later moves have real values.
        if (PInvoke.GetWindowRect(SessionWindowHandle, out RECT rect))
        {
            SessionViewModel.X = rect.left;
            SessionViewModel.Y = rect.top;
            SessionViewModel.Width = rect.right - rect.left;
            SessionViewModel.Height = rect.bottom - rect.top;
        }
        SessionViewModel.Initialize();

        WindowMessageComm.PostMessage(SessionWindowHandle, WindowMessageType.UI2ENG_Started, (nuint)CommWindow.Handle, 0);
    }

    /// <summary>
    /// Closes the session's windows, saves the settings and ends the process.
    /// </summary>
    internal static void Shutdown()
    {
        Log.TraceInformation("Shutting down.");
        SessionViewModel?.Close();
        _settings?.Save();
        NativeMethods.CCMUninitialize();
        Current.Exit();
    }

    /// <summary>
    /// The launch arguments; one that is missing or does not parse keeps its default.
    /// </summary>
    internal sealed class LaunchParameters
    {
        public uint SessionId;
        public string TransactionId = string.Empty;
        public nuint ParentId;
        public SessionType SessionType;

        public static LaunchParameters Parse(string[] args)
        {
            LaunchParameters parameters = new();
            foreach (string arg in args)
            {
                // "-name:value"; the value may itself hold colons.
                int separator = arg.IndexOf(':');
                if (separator < 0)
                    continue;

                string value = arg[(separator + 1)..];
                switch (arg[..separator].ToLowerInvariant())
                {
                    case "-session":
                        uint.TryParse(value, out parameters.SessionId);
                        break;
                    case "-transactionid":
                        parameters.TransactionId = value;
                        break;
                    case "-parent":
                        nuint.TryParse(value, NumberStyles.HexNumber, null, out parameters.ParentId);
                        break;
                    case "-sessiontype":
                        Enum.TryParse(value, true, out parameters.SessionType);
                        break;
                }
            }
            return parameters;
        }
    }
}
