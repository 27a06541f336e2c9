using System.Runtime.CompilerServices;
using Obrotro.Settings.Library;
using Xunit;

namespace Obrotro.EngineUI.App.Tests;

public class SessionViewModelTests
{
    [Fact]
    public void DesktopModeSetting_ReachesTheSession()
    {
        App.DesktopSettings = new DesktopSettings();
        // The constructor creates the engine's comm window, which needs Windows; Initialize joins
        // the session to the settings.
        var session = (SessionViewModel)RuntimeHelpers.GetUninitializedObject(typeof(SessionViewModel));
        session.Initialize();

        App.DesktopSettings.DesktopMode = DesktopMode.Fullscreen;

        Assert.Equal(DesktopMode.Fullscreen, session.DesktopMode);
    }
}
