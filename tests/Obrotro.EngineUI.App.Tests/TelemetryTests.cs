/*
 * Tests the telemetry helpers against a sink that appends each sent event to a file. A toolbar
 * click must send one event carrying the feature name, the button and the launch transaction id.
 * Names and values of unequal length must be refused before anything is sent. A native property
 * list must be read back correctly, and refused when its size is zero or above its capacity.
 */
using System.Runtime.InteropServices;
using Obrotro.IcaTelemetry;
using Xunit;

namespace Obrotro.EngineUI.App.Tests;

public class TelemetryTests
{
    // The telemetry stand-in appends each sent event to the file named by ICA_TELEMETRY_FILE (test.runsettings).
    private static readonly string SentEvents = Path.GetFullPath(Environment.GetEnvironmentVariable("ICA_TELEMETRY_FILE")!);

    [Fact]
    public void ToolbarButtonClick_SendsOneEventWithTheSessionsTransactionId()
    {
        // The file is cleared first, so that Assert.Single sees only this test's event.
        // File.Delete does nothing when the file is absent.
        File.Delete(SentEvents);
        // App.Parameters is static, so these parsed launch arguments stay set for later tests. The
        // transaction id given here is the value the event must report as sessionId.
        App.Parameters = App.LaunchParameters.Parse(["-session:3", "-transactionid:tx-42", "-parent:1A2B", "-sessiontype:Desktop"]);

        ToolBarEventLogger.LogToolBarButtonClickEventToTap("Preferences");

        var line = Assert.Single(File.ReadAllLines(SentEvents));
        Assert.Contains("domain", line);
        Assert.Contains("Feature.AppExperience.SessionToolbar", line);
        Assert.Contains("buttonClick=Preferences", line);
        Assert.Contains("sessionId=tx-42", line);
    }

    [Fact]
    public void LogEvent_WithUnpairedNamesAndValues_FailsAndSendsNothing()
    {
        File.Delete(SentEvents);

        // Two names but only one value.
        var result = TelemetryHelper.LogEvent(["a", "b"], ["1"], "domain", "type");

        Assert.Equal(TelemetryError.TELEMETRY_ERROR_FAILURE, result);
        // Nothing was sent, so the sink never created the file.
        Assert.False(File.Exists(SentEvents));
    }

    [Fact]
    public void GetProperties_ReadsEachPropertyAndRefusesABadSize()
    {
        int propertySize = Marshal.SizeOf<TelemetryProperty>();
        IntPtr memory = Marshal.AllocHGlobal(2 * propertySize);
        IntPtr[] strings = [Marshal.StringToHGlobalAnsi("name0"), Marshal.StringToHGlobalAnsi("value0"),
                            Marshal.StringToHGlobalAnsi("name1"), Marshal.StringToHGlobalAnsi("value1")];
        try
        {
            // The four pointers are written back to back. They fill two properties only because
            // each TelemetryProperty is laid out as a name pointer followed by a value pointer,
            // which is what the asserts on properties[1] rely on.
            for (int i = 0; i < strings.Length; i++)
            {
                Marshal.WriteIntPtr(memory, i * IntPtr.Size, strings[i]);
            }
            var list = new TelemetryPropertiesList { capacity = 2, size = 2, props = memory };

            var properties = list.GetProperties();

            Assert.Equal(2, properties.Length);
            Assert.Equal("name1", Marshal.PtrToStringAnsi(properties[1].name));
            Assert.Equal("value1", Marshal.PtrToStringAnsi(properties[1].value));

            // Both a size of zero and a size above the capacity must be refused.
            Assert.Throws<ArgumentException>(() => new TelemetryPropertiesList { capacity = 2, size = 0, props = memory }.GetProperties());
            Assert.Throws<ArgumentException>(() => new TelemetryPropertiesList { capacity = 1, size = 2, props = memory }.GetProperties());
        }
        finally
        {
            // The native strings and the block are freed even when an assertion fails.
            Array.ForEach(strings, Marshal.FreeHGlobal);
            Marshal.FreeHGlobal(memory);
        }
    }
}
