/*
 * Checks MakeDeviceItem on lines of quoted key-value pairs. A full line gives an item with its id,
 * name and both flags. Text without those pairs gives null. A non-numeric id still gives an item,
 * with Id 0.
 */
using Obrotro.EngineUI.App;
using Xunit;

namespace Obrotro.EngineUI.App.Tests;

public class DeviceItemTests
{
    [Fact]
    public void MakeDeviceItem_ParsesHelperLines()
    {
        var device = DeviceItem.MakeDeviceItem("\"id\":\"7\",\"name\":\"USB Camera\",\"ischecked\":\"true\",\"isenabled\":\"false\"");
        Assert.NotNull(device);
        Assert.Equal(7u, device.Value.Id);
        Assert.Equal("USB Camera", device.Value.Name);
        Assert.True(device.Value.IsChecked);
        Assert.False(device.Value.IsEnabled);

        Assert.Null(DeviceItem.MakeDeviceItem("no devices"));

        var unnumbered = DeviceItem.MakeDeviceItem("\"id\":\"cam\",\"name\":\"Camera\",\"ischecked\":\"false\",\"isenabled\":\"true\"");
        Assert.NotNull(unnumbered);
        Assert.Equal(0u, unnumbered.Value.Id);
    }
}
