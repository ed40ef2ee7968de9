/*
 * Scene tests that follow buyers from the spawner through shopping, queuing at the conveyor,
 * checkout and leaving. Queued builds the current line from the spawner's buyers. It skips any
 * buyer whose queueInConveerID is 999, which the assertions treat as out of the queue, and sorts
 * the rest by position so that index 0 is the front. Tests stock racks with shared helpers, wait
 * for buyers to reach the queue, and then check cart contents, the sale amount, patience and how
 * queue ids shift.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ShoppingTests : SceneTest
{
    private static BuyerSpawner Spawner => Object.FindObjectOfType<BuyerSpawner>();

    private static buyer[] Queued => Spawner.Buyers.Select(b => b.GetComponent<buyer>()).Where(b => b.queueInConveerID != 999).OrderBy(b => b.queueInConveerID).ToArray();

    [Fact]
    public void BuyersLeaveAnEmptyMarketAndShopFromAStockedRackThenQueue()
    {
        StartMarket();
        WaitUntil(() => Spawner.Buyers.Count > 0, 20);
        GameObject first = Spawner.Buyers[0];
        Vector3 entered = first.transform.position;
        Wait(3);
        Assert.NotEqual(entered, first.transform.position);
        // With no rack stocked, the first buyer is expected to leave and be destroyed.
        WaitUntil(() => first == null, 90);

        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Supply("VegetablesRack");
        // A count below the 5 supplied means some buyer has taken vegetables.
        WaitUntil(() => Rack("VegetablesRack").ProductsInRack < 5, 120);
        // First throws if no spawned buyer has anything in its cart.
        buyer shopper = Spawner.Buyers.Select(b => b.GetComponent<buyer>()).First(b => b.GetBuyerCart().Products.Count > 0);
        Assert.All(shopper.GetBuyerCart().Products, p => Assert.Equal(ProductType.Vegetables, p.ProductType));
        WaitUntil(() => shopper.queueInConveerID == 0, 60);
        Assert.True(shopper.GetComponent<BuyerWalk>().goToCashbox);
        Assert.Equal(0, Object.FindObjectOfType<Conveer>().PositionInQueue(shopper));
    }

    [Fact]
    public void CheckingEveryProductSellsTheCartLessDirtAndImpatience()
    {
        StartMarket();
        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Supply("VegetablesRack");
        Conveer conveer = Object.FindObjectOfType<Conveer>();
        // Checkout starts only when a buyer is queued and the conveyor accepts a check.
        WaitUntil(() => Queued.Length > 0 && conveer.CanCheckProductNow(), 150);
        buyer customer = Queued[0];
        // The cart total is read before checkout, since scanning changes the buyer's state.
        float total = customer.GetBuyerCart().ProductsCosts.Sum(c => c.productCost);
        float before = Money.Money;

        Go("Cashbox");
        Interract();
        Assert.True(Shown("CashierPanel"));
        Assert.Equal(customer.GetBuyerCart().Products.Count, Find("ProductsArea").transform.childCount);
        float dirt = Object.FindObjectOfType<DirtSpawner>().DirtPercent;
        // Clicking the product and then Code twice counts as exactly one checked product.
        Assert.True(Host.Click(Find("Product(Clone)")));
        Click("Code");
        Click("Code");
        Assert.Equal(1, conveer.BuildNetworkSnapshot().checkedProducts);
        ScanAll();

        // Dirt halves the cut, and impatience takes a further quarter per level. For example,
        // total 30, dirt 0.25 and MentalLevel 1 give 30 - 3.75 - 7.5 = 18.75, which rounds up to
        // 19.
        float sale = Mathf.Ceil(total - total / 2 * dirt - total / 4 * customer.MentalLevel);
        Assert.Equal(before + sale, Money.Money);
        Assert.Equal(sale, MarketStats.instance.MoneyStatistics.Renevue);
        Assert.True(customer.GetComponent<BuyerWalk>().goToExit);
        Assert.Equal(999, customer.queueInConveerID);
    }

    /// <summary>
    /// Buys both racks and supplies each one with a box of 5 and then a box of 1.
    /// </summary>
    private void StockVegetablesAndMilk()
    {
        BuyRack("VegetablesRack");
        BuyRack("MilkRack");
        foreach (string rack in new[] { "VegetablesRack", "MilkRack" })
        {
            string product = rack.Replace("Rack", "");
            TakeBox(product, 5);
            Supply(rack);
            TakeBox(product, 1);
            Supply(rack);
        }
    }

    [Fact]
    public void QueuedBuyersKeepTheirOrderAndAnImpatientFirstOneLeavesWithoutPaying()
    {
        StartMarket();
        StockVegetablesAndMilk();
        float money = Money.Money;
        WaitUntil(() => Queued.Length >= 2, 240);
        buyer first = Queued[0];
        buyer second = Queued[1];
        Assert.Equal(new[] { 0, 1 }, new[] { first.queueInConveerID, second.queueInConveerID });

        // Left unserved for 46 seconds, the front buyer should have reached at least mental level
        // 1 and show the annoyed sprite.
        Wait(46);
        Assert.True(first.MentalLevel >= 1);
        Assert.Equal("annoyed", first.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        WaitUntil(() => first.GetComponent<BuyerWalk>().goToExit, 100);
        // Money is unchanged, so the impatient buyer left without paying.
        Assert.Equal(money, Money.Money);
        // The buyer behind moves up to the front id.
        Assert.Equal(0, second.queueInConveerID);
    }

    [Fact]
    public void ABuyerLeavingFromBehindKeepsTheOnesAheadInPlace()
    {
        StartMarket();
        StockVegetablesAndMilk();
        WaitUntil(() => Queued.Length >= 2, 240);
        buyer first = Queued[0];
        buyer second = Queued[1];
        // Removing the second buyer by its id must not renumber the one ahead. The removed buyer
        // gets 999 and heads for the exit.
        Object.FindObjectOfType<Conveer>().DeleteBuyerFromList(second.queueInConveerID);
        Assert.Equal(0, first.queueInConveerID);
        Assert.Equal(999, second.queueInConveerID);
        Assert.True(second.GetComponent<BuyerWalk>().goToExit);
    }
}
