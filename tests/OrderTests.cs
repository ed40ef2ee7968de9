/*
 * Orders take their money at once and only for unlocked products: before the vegetables rack is
 * bought, an order leaves 1000 untouched. Pending orders and their 40 s countdown survive a quit.
 * With 40 left an order takes nothing, the truck arrives between 39.9 and 40.1 s, and unloading
 * raises vegetables to 32 and SupplySpending to 100.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OrderTests : SceneTest
{
    [Fact]
    public void UnlockedProductsArePaidAtOnceKeptOverAQuitBroughtByTheTruckAndUnloadedIntoTheStorage()
    {
        StartMarket();
        Click("OrderVegetables");
        Assert.Equal(1000f, Money.Money);
        BuyRack("VegetablesRack");
        Click("OrderVegetables");
        Wait(20);
        Click("OrderVegetables");
        Click("OrderMeat");
        Assert.Equal(800f, Money.Money);
        Assert.Equal(40, Object.FindObjectOfType<OrderManager>().GetSecondsToDelivery());
        Host.Quit();
        Host.Unload();

        StartMarket();
        OrderManager orders = Object.FindObjectOfType<OrderManager>();
        Assert.Equal(2, orders.GetOrder().Count);
        Assert.Equal(40, orders.GetSecondsToDelivery());
        Money.RemoveMoney(760);
        Click("OrderVegetables");
        Assert.Equal(40f, Money.Money);
        Wait(39.9f);
        Assert.False(Shown("TruckBoxes"));
        Wait(0.2f);
        Assert.True(Shown("TruckBoxes"));
        Assert.Empty(orders.GetOrder());

        Go("Truck");
        Interract();
        Assert.Equal(32, Stock(ProductType.Vegetables));
        Assert.False(Shown("TruckBoxes"));
        WaitUntil(() => Object.FindObjectOfType<GameTime>().isDayEnded, 200);
        Assert.Equal("100", Text("SupplySpending"));
    }
}
