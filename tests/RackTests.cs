/*
 * Buys and upgrades racks through the rack's panel and checks price, level, score and what a
 * purchase unlocks. The buy test reads the private onRackBuy event by reflection to count that it
 * fires exactly once.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

public class RackTests : SceneTest
{
    [Fact]
    public void BuyingARackPaysItsPriceAndOpensWhatItsScoreUnlocks()
    {
        StartMarket();
        Assert.False(Shown("MeatRack"));
        Assert.Null(Get<SpriteRenderer>("Plant").sprite);

        RackUpgrade rack = Get<RackUpgrade>("VegetablesRack");
        int buyEvents = 0;
        ((UnityEvent)typeof(RackUpgrade).GetField("onRackBuy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rack)).AddListener(() => buyEvents++);
        BuyRack("VegetablesRack");
        Assert.Equal(1, buyEvents);
        Assert.True(rack.RackBuyed);
        Assert.Equal(1, rack.RackLevel);
        Assert.Equal(900f, Money.Money);
        // Buying raises the market score to 300, and with it the plant sprite and the MeatRack
        // appear.
        Assert.Equal(300, Object.FindObjectOfType<Market>().MarketScore);
        Assert.Equal("plant", Get<SpriteRenderer>("Plant").sprite.name);
        Assert.True(Shown("MeatRack"));
        Assert.False(Shown("BuyRackPanel"));
    }

    [Fact]
    public void UpgradingPaysPriceTimesMultiplierTimesLevel()
    {
        StartMarket();
        BuyRack("VegetablesRack");
        Interract();
        Assert.Equal("rackLVLKey 1 2", Text("UpgradeRackLevel"));
        // Stepping onto the supply point, inside the rack's trigger too, leaves the rack; stepping off it, the rack is the target again.
        GameObject supply = Find("VegetablesRackSupply");
        Host.Touch(Player, supply);
        Assert.False(Shown("UpgradeRackLevel"));
        Host.Untouch(Player, supply);
        Interract();
        // At level 1 the upgrade costs 150, leaving 900 − 150 = 750.
        Assert.Equal("costKey 150", Text("UpgradeCost"));
        Click("UpgradeRackButton");
        Assert.Equal(2, Get<RackUpgrade>("VegetablesRack").RackLevel);
        Assert.Equal(750f, Money.Money);
    }

    [Fact]
    public void RacksRefuseWithoutMoneyAndPastTheMaximumLevel()
    {
        StartMarket();
        Money.RemoveMoney(950);
        BuyRack("MilkRack");
        Assert.False(Get<RackUpgrade>("MilkRack").RackBuyed);
        Assert.Equal(50f, Money.Money);

        // 50 + 550 = 600; the rack costs 100, the upgrade to level 2 costs 150 and the one to
        // level 3 costs 300, twice the first, leaving 50.
        Money.AddMoney(550);
        BuyRack("VegetablesRack");
        Interract();
        Click("UpgradeRackButton");
        Interract();
        Click("UpgradeRackButton");
        Assert.Equal(3, Get<RackUpgrade>("VegetablesRack").RackLevel);
        Assert.Equal(50f, Money.Money);
        Interract();
        // Level 3 is the maximum: the cost text says so, and a click with 1050 changes neither the
        // level nor the money.
        Assert.Equal("maxLevelKey", Text("UpgradeCost"));
        Money.AddMoney(1000);
        Click("UpgradeRackButton");
        Assert.Equal(3, Get<RackUpgrade>("VegetablesRack").RackLevel);
        Assert.Equal(1050f, Money.Money);
    }
}
