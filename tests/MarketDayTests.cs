/*
 * Runs the market alone, without co-op, through a day's end and the next day's start, taxes on
 * every third tax day, saving on quit and loading on start, and the tutorial. Each test starts the
 * scene with StartMarket, drives it by touches, presses and clicks, and reads the result from UI
 * texts and components. Tests that restart call Host.Unload between starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MarketDayTests : SceneTest
{
    [Fact]
    public void NewGameStartsOnDayOneWithoutASaveOrCoop()
    {
        StartMarket();

        Assert.Equal(":1000.0$", Text("MoneyText"));
        Assert.Equal("dayKey 1", Text("DayText"));
        Assert.Equal("8:00", Text("TimeText"));
        Assert.False(CoopLanRuntime.IsActive);
        Assert.False(Shown("CoopLan"));
        Assert.Null(Object.FindObjectOfType<Save>().GetGameData());
        Assert.Contains(Errors, e => e.StartsWith("Not Found a save file"));
        Assert.False(Shown("LoadingScreen"));

        // A file that is not a save logs a read error, and the market still starts as a new game
        // with 1000.
        Host.Unload();
        File.WriteAllText(Path.Combine(SaveDir, "SaveData.dat"), "not a save");
        StartMarket();
        Assert.Contains(Errors, e => e.StartsWith("Could not read the save file"));
        Assert.Equal(":1000.0$", Text("MoneyText"));
        Assert.False(Shown("LoadingScreen"));
    }

    [Fact]
    public void DayEndsWithItsStatisticsAndTheNextDayStartsWhenBuyersHaveLeft()
    {
        StartMarket();
        GameTime time = Object.FindObjectOfType<GameTime>();
        BuyerSpawner spawner = Object.FindObjectOfType<BuyerSpawner>();
        // The rack costs 100 and no buyer is served, so the day ends with RackSpending 100 and
        // TotalRevenue -100.
        BuyRack("VegetablesRack");
        Wait(30);
        Assert.NotEqual("8:00", Text("TimeText"));

        WaitUntil(() => time.isDayEnded, 200);
        Assert.Equal("20:00", Text("TimeText"));
        Assert.True(Shown("EndDayPanel"));
        Assert.Equal("100", Text("RackSpending"));
        Assert.Equal("-100", Text("TotalRevenue"));
        Assert.Equal("buyersInMarketKey", Text("EndDayText"));
        // While buyers are still in the market, the end text says so and a new day cannot start.
        Assert.False(Get<Button>("StartNewDay").interactable);

        WaitUntil(() => !spawner.IsBuyersInMarket(), 300);
        Wait(20);
        Assert.False(spawner.IsBuyersInMarket());
        // Clicking DayButton after the last buyer has left refreshes the end text to endDayKey,
        // and StartNewDay then opens day 2 at 8:00.
        Click("DayButton");
        Assert.Equal("endDayKey", Text("EndDayText"));
        Click("StartNewDay");
        Assert.Equal("dayKey 2", Text("DayText"));
        Assert.Equal("8:00", Text("TimeText"));
        Assert.False(Shown("EndDayPanel"));
        WaitUntil(() => spawner.IsBuyersInMarket(), 30);
    }

    [Fact]
    public void TaxesComeEveryThirdDayAreOnlyPaidWithEnoughMoneyAndUnpaidOnesEndTheGame()
    {
        StartMarket();
        TaxManager taxes = Object.FindObjectOfType<TaxManager>();
        BuyRack("VegetablesRack");
        // Two tax days bring no tax; the third brings electricity 50 and rent 100.
        taxes.AddTaxDay();
        taxes.AddTaxDay();
        Assert.Equal("0$", Text("ElectricityTax"));
        taxes.AddTaxDay();
        Assert.Equal("50$", Text("ElectricityTax"));
        Assert.Equal("100$", Text("RentTax"));

        // 1000 − 100 for the rack − 820 leaves 80, too little for the 100 rent but enough for the
        // 50 electricity, which leaves 30; adding 1000 and paying rent gives 930.
        Money.RemoveMoney(820);
        Click("PayRent");
        Assert.Equal("100$", Text("RentTax"));
        Click("PayElectricity");
        Assert.Equal("0$", Text("ElectricityTax"));
        Assert.Equal(30f, Money.Money);
        Money.AddMoney(1000);
        Click("PayRent");
        Assert.Equal(930f, Money.Money);

        for (int day = 0; day < 3; day++)
        {
            taxes.AddTaxDay();
        }
        // The taxes due after these three days stay unpaid, yet the game is not over, so a save
        // can still be written.
        Assert.False(GameoverManager.instance.GetGameoverState());
        Object.FindObjectOfType<Save>().Saveing();
        string saveFile = Path.Combine(SaveDir, "SaveData.dat");
        Assert.True(File.Exists(saveFile));

        for (int day = 0; day < 3; day++)
        {
            taxes.AddTaxDay();
        }
        // Three more tax days with them still unpaid end the game, which deletes the save;
        // quitting afterwards writes no new one.
        Assert.True(GameoverManager.instance.GetGameoverState());
        Assert.True(Shown("GameoverPanel"));
        Assert.False(File.Exists(saveFile));
        Host.Quit();
        Assert.False(File.Exists(saveFile));
    }

    [Fact]
    public void QuittingSavesTheMarketAndTheNextStartLoadsIt()
    {
        StartMarket();
        Go("TutorialTrigger");
        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Supply("VegetablesRack");
        TakeBox("Vegetables", 2);
        Host.Press("Drop");
        TakeBox("Milk", 3);
        Host.Press("Drop");
        Go("BoxDropped(Clone)");
        Interract();
        Go("Storage");
        Interract();
        TakeBox("Meat", 4);
        TaxManager taxes = Object.FindObjectOfType<TaxManager>();
        for (int day = 0; day < 3; day++)
        {
            taxes.AddTaxDay();
        }
        DirtSpawner dirt = Object.FindObjectOfType<DirtSpawner>();
        // Buyers with at least one product in their cart; the test waits until one exists so that
        // a cart is part of the save.
        BuyerCart[] Carts() => Object.FindObjectOfType<BuyerSpawner>().Buyers.Select(b => b.GetComponent<buyer>().GetBuyerCart()).Where(c => c.Products.Count > 0).ToArray();
        WaitUntil(() => dirt.DirtPercent > 0 && Carts().Length > 0, 90);
        string time = Text("TimeText");
        int buyers = Object.FindObjectOfType<BuyerSpawner>().buyerCount;
        int onRack = Rack("VegetablesRack").ProductsInRack;
        bool[] dirty = dirt.GetSpawns().Select(s => s.SpawnedDirt != null).ToArray();
        int step = Object.FindObjectOfType<TutorialManager>().TutorialStep;
        Assert.True(step > 1);
        // Quit writes the save and Unload clears the scene, so everything checked after the
        // restart comes from the file.
        Host.Quit();
        Host.Unload();

        StartMarket();
        // 900 is 1000 less the rack; the taxes that came due were not paid.
        Assert.Equal(":900.0$", Text("MoneyText"));
        Assert.Equal(time, Text("TimeText"));
        Assert.True(Get<RackUpgrade>("VegetablesRack").RackBuyed);
        Assert.Equal(onRack, Rack("VegetablesRack").ProductsInRack);
        Assert.True(Shown("MeatRack"));
        // The box left on the floor is the milk one, so the box picked up and put into storage
        // held the 2 vegetables.
        Assert.Equal(7, Stock(ProductType.Vegetables));
        Assert.Equal(9, Stock(ProductType.Milk));
        Assert.Equal(buyers, Object.FindObjectOfType<BuyerSpawner>().buyerCount);
        Assert.NotEmpty(Carts());
        // Each restored cart's product costs match its saved cost list, in order.
        Assert.All(Carts(), cart => Assert.Equal(cart.Products.Select(p => p.ProductCost), cart.ProductsCosts.Select(c => c.productCost)));
        Assert.Equal(dirty, Object.FindObjectOfType<DirtSpawner>().GetSpawns().Select(s => s.SpawnedDirt != null).ToArray());
        Assert.Equal("50$", Text("ElectricityTax"));
        Assert.Equal("100", Text("RackSpending"));
        Assert.Equal(step, Object.FindObjectOfType<TutorialManager>().TutorialStep);
        Assert.True(Shown("TutorialHint" + step));
        BoxDropped box = Object.FindObjectOfType<BoxDropped>();
        Assert.Equal(ProductType.Milk, box.ProductType);
        Assert.Equal(3, box.Amount);
        Assert.Equal(ProductType.Meat, CarriedBox.Type);
        Assert.Equal(4, CarriedBox.Amount);
        Assert.Equal(PlayerStateType.Carry, Job.CurrentState.StateType);

        // A save made when there were fewer tax types.
        Host.Unload();
        GameData older = SaveSystem.LoadData();
        // Keeping only the first tax entry still loads electricity as 50 and leaves rent at 0.
        older.marketData.taxesData.taxes = older.marketData.taxesData.taxes.Take(1).ToArray();
        SaveSystem.SaveData(older);
        StartMarket();
        Assert.Equal("50$", Text("ElectricityTax"));
        Assert.Equal(0f, TaxContainer.instance.GetTaxValue(TaxType.rent));
    }

    [Fact]
    public void TutorialStepsAdvanceOnTheirEventsUntilItFinishes()
    {
        StartMarket();
        TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();
        Assert.True(Shown("TutorialHint0"));
        Go("Storage");
        Interract();
        Host.Press("Escape");
        Go("TutorialTrigger");
        Assert.Equal(1, tutorial.TutorialStep);
        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Assert.Equal(2, tutorial.TutorialStep);
        Supply("VegetablesRack");
        Assert.Equal(3, tutorial.TutorialStep);
        Wait(0.1f);
        Assert.True(Shown("TutorialBuyer(Clone)"));

        // The tutorial buyer brings step 5; up to six scans of the conveyor then reach step 6.
        WaitUntil(() => tutorial.TutorialStep == 5, 150);
        Go("Cashbox");
        Interract();
        for (int sale = 0; sale < 6 && tutorial.TutorialStep == 5; sale++)
        {
            ScanAll();
            Wait(2);
        }
        Assert.Equal(6, tutorial.TutorialStep);
        Assert.True(Shown("TutorialHint6"));

        Go("MopStorage");
        Interract();
        Go("Dirt(Clone)");
        Interract();
        Wait(1.5f);
        // Cleaning the dirt with the mop ends the tutorial, and after a quit and restart its panel
        // stays hidden.
        Assert.False(tutorial.IsTutorialActive);
        Assert.False(Shown("TutorialPanel"));
        Host.Quit();
        Host.Unload();
        StartMarket();
        Assert.False(Shown("TutorialPanel"));
    }
}
