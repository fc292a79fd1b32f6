/*
 * Checks the parent rules on MainWindow, each against a fresh AppData; every rule returns null on
 * success and a refusal message otherwise. A child needs a non-blank name, a prize needs a title
 * and a whole cost above zero, and a PIN must be four digits. A prize request needs PlayForPrizes
 * and enough points, and approval redeems the prize only when the child has enough points. A
 * refused call must leave the data unchanged.
 */
using Xunit;

namespace DaugybosSala;

public sealed class ParentRulesTests
{
    private readonly AppData data = new();

    [Fact]
    public void BlankChildNameIsRefusedNamedChildIsAdded()
    {
        Assert.NotNull(MainWindow.AddChild(data, "  ", "🐱"));
        Assert.Empty(data.Children);

        Assert.Null(MainWindow.AddChild(data, "Rūta", " "));
        var child = Assert.Single(data.Children);
        // A blank avatar falls back to the default face.
        Assert.Equal(("Rūta", "🙂"), (child.Name, child.Avatar));
    }

    [Fact]
    public void PrizeNeedsTitleAndWholeCostAboveZero()
    {
        Assert.NotNull(MainWindow.AddPrize(data, " ", "🚲", "50"));
        Assert.NotNull(MainWindow.AddPrize(data, "Dviratis", "🚲", "0"));
        Assert.NotNull(MainWindow.AddPrize(data, "Dviratis", "🚲", "abc"));
        Assert.Empty(data.Prizes);

        Assert.Null(MainWindow.AddPrize(data, "Dviratis", "", "50"));
        var prize = Assert.Single(data.Prizes);
        // An empty icon falls back to the default prize icon.
        Assert.Equal(("Dviratis", "🎁", 50), (prize.Title, prize.Icon, prize.Cost));
    }

    [Fact]
    public void PinMustBeFourDigits()
    {
        PinService.SetPin(data, "1234");

        Assert.NotNull(MainWindow.ChangePin(data, "123"));
        // Four characters that are not all digits are refused too, and the old PIN keeps working.
        Assert.NotNull(MainWindow.ChangePin(data, "12a4"));
        Assert.True(PinService.Verify(data, "1234"));

        Assert.Null(MainWindow.ChangePin(data, "0987"));
        Assert.True(PinService.Verify(data, "0987"));
        Assert.False(PinService.Verify(data, "1234"));
    }

    [Fact]
    public void PrizeRequestNeedsPlayForPrizesAndEnoughPoints()
    {
        var child = new ChildProfile { Name = "Ona", Points = 50 };
        var prize = new Prize { Title = "Knyga", Icon = "📚", Cost = 50 };
        data.Children.Add(child);

        Assert.NotNull(MainWindow.RequestPrize(data, child, prize));
        child.PlayForPrizes = true;
        child.Points = 30;
        // With 30 points against a cost of 50, the refusal names the 20 points still missing.
        Assert.Contains("20", MainWindow.RequestPrize(data, child, prize));
        Assert.Empty(data.PrizeRequests);

        child.Points = 50;
        Assert.Null(MainWindow.RequestPrize(data, child, prize));
        var request = Assert.Single(data.PrizeRequests);
        // The request copies the child's and the prize's ids, names, icon and cost as they were
        // when the request was made.
        Assert.Equal((child.Id, "Ona", prize.Id, "Knyga", "📚", 50), (request.ChildId, request.ChildName, request.PrizeId, request.PrizeTitle, request.PrizeIcon, request.Cost));
    }

    [Fact]
    public void ApprovingRedeemsOnlyWithEnoughPoints()
    {
        var child = new ChildProfile { Name = "Ona", Points = 40 };
        var request = new PrizeRequest { ChildId = child.Id, PrizeTitle = "Knyga", Cost = 50 };
        data.Children.Add(child);
        data.PrizeRequests.Add(request);

        Assert.NotNull(MainWindow.ApprovePrizeRequest(data, request));
        // A request whose child id matches no child is refused as well.
        Assert.NotNull(MainWindow.ApprovePrizeRequest(data, new PrizeRequest { ChildId = "nebera", Cost = 1 }));
        Assert.Single(data.PrizeRequests);

        child.Points = 70;
        Assert.Null(MainWindow.ApprovePrizeRequest(data, request));
        // 70 minus 50 leaves 20; the prize is recorded on the child and the request is removed.
        Assert.Equal(20, child.Points);
        Assert.Equal(("Knyga", 50), (Assert.Single(child.RedeemedPrizes).PrizeTitle, child.RedeemedPrizes[0].Cost));
        Assert.Empty(data.PrizeRequests);
    }
}
