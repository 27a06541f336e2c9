/*
 * Checks that TimePointToDateTime reads its argument as ticks since the Unix epoch and returns the
 * local time as a string, in the current culture's default format.
 */
using Xunit;

namespace Obrotro.EngineUI.App.Tests;

public class ConnectionStrengthHistoryTests
{
    [Fact]
    public void TimePointToDateTime_TurnsTicksFromTheEpochIntoLocalTime()
    {
        var expected = new DateTime(2024, 5, 1, 12, 30, 15, DateTimeKind.Utc);
        long ticks = (expected - DateTime.UnixEpoch).Ticks;

        Assert.Equal(expected.ToLocalTime().ToString(), ConnectionStrengthIndicatorViewModel.TimePointToDateTime(ticks));
    }
}
