/*
 * Checks that AppProtection.Enable returns true when neither protection is asked for, and false
 * when the protection library cannot be loaded.
 */
using Obrotro.DesktopViewer.Utilities;
using Xunit;

namespace Obrotro.EngineUI.App.Tests;

public class AppProtectionTests
{
    [Fact]
    public void Enable_AsksOnlyForWhatIsRequested_AndFailsQuietlyWithoutTheProtectionLibrary()
    {
        Assert.True(AppProtection.Enable(false, false));

        // No ctxapclient32 library is beside the tests.
        Assert.False(AppProtection.Enable());
    }
}
