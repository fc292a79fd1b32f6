/*
 * Checks that Verify accepts only the PIN given to SetPin and rejects both a different PIN and a
 * blank one.
 */
using Xunit;

namespace DaugybosSala;

public sealed class PinServiceTests
{
    [Fact]
    public void VerifyPassesOnlyTheRightPin()
    {
        var data = new AppData();
        PinService.SetPin(data, "1234");

        Assert.True(PinService.Verify(data, "1234"));
        Assert.False(PinService.Verify(data, "4321"));
        Assert.False(PinService.Verify(data, " "));
    }
}
