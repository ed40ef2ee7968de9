using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BoxTests : SceneTest
{
    private static string[] CellTexts(string name) => Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.name == name).Select(t => t.text).ToArray();

    [Fact]
    public void StorageListsItsProductsAndGivesTheChosenAmountInABox()
    {
        StartMarket();
        Go("Storage");
        Interract();
        Assert.True(Shown("StoragePanel"));
        Assert.Equal(PlayerStateType.Wait, Job.CurrentState.StateType);
        Assert.Equal(new[] { "Vegetables", "Milk", "Meat" }, CellTexts("BoxCellName"));
        Assert.Equal(new[] { "storageBoxCountKey 12", "storageBoxCountKey 12", "storageBoxCountKey 6" }, CellTexts("BoxCellCount"));

        Click("BoxCellButton");
        Slider slider = Get<Slider>("TakeSlider");
        Assert.Equal(5f, slider.maxValue);
        Assert.Equal("1/5", Text("TakeCount"));
        slider.value = 4;
        Assert.Equal("4/5", Text("TakeCount"));
        Click("TakeButton");

        Assert.Equal(ProductType.Vegetables, CarriedBox.Type);
        Assert.Equal(4, CarriedBox.Amount);
        Assert.Equal("4/5", Text("InventoryCount"));
        Assert.Equal("Vegetables box", Get<Image>("InventoryItem").sprite.name);
        Assert.Equal(8, Stock(ProductType.Vegetables));
        Assert.Equal(PlayerStateType.Carry, Job.CurrentState.StateType);
        Assert.False(Shown("StoragePanel"));
    }

    [Fact]
    public void ABoxCarriedToStorageGoesBackIntoItsStock()
    {
        StartMarket();
        Player.GetComponent<PlayerCharacteristics>().Set("MaxBoxPortability", 8);
        TakeBox("Milk", 3);
        Assert.Equal(8, CarriedBox.MaxAmount);
        Go("Storage");
        Interract();
        Assert.Equal(12, Stock(ProductType.Milk));
        Assert.True(Inventory.instance.IsInventoryEmpty());
        Assert.False(Shown("InventoryItem"));
        Assert.Equal(PlayerStateType.Walk, Job.CurrentState.StateType);
    }

    [Fact]
    public void SupplyingFillsTheRackUpToItsMaximumAndTheBoxKeepsTheRest()
    {
        StartMarket();
        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Go("VegetablesRackSupply");
        Interract();
        Assert.Equal(0, Rack("VegetablesRack").ProductsInRack);
        Wait(2.5f);
        Assert.Equal(5, Rack("VegetablesRack").ProductsInRack);
        Assert.True(Inventory.instance.IsInventoryEmpty());
        Assert.Equal(PlayerStateType.Walk, Job.CurrentState.StateType);

        TakeBox("Vegetables", 5);
        Supply("VegetablesRack");
        Assert.Equal(6, Rack("VegetablesRack").ProductsInRack);
        Assert.Equal(4, CarriedBox.Amount);
        Assert.Equal("4/5", Text("InventoryCount"));
        Assert.Equal(PlayerStateType.Carry, Job.CurrentState.StateType);
    }

    [Fact]
    public void StorageAndRacksRefuseWhatDoesNotFit()
    {
        StartMarket();
        TakeBox("Meat", 5);
        Host.Press("Drop");
        TakeBox("Meat", 5);
        Assert.Equal(1, CarriedBox.Amount);
        Assert.DoesNotContain(Object.FindObjectOfType<BoxStorage>().GetProducts(), p => p.productType == ProductType.Meat);
        Go("Storage");
        Interract();
        Assert.Equal(1, Stock(ProductType.Meat));

        BuyRack("VegetablesRack");
        TakeBox("Milk", 3);
        Supply("VegetablesRack");
        Assert.Equal(0, Rack("VegetablesRack").ProductsInRack);
        Assert.Equal(3, CarriedBox.Amount);
    }

    [Fact]
    public void ADroppedBoxLiesOnTheFloorUntilItIsPickedUp()
    {
        StartMarket();
        TakeBox("Milk", 3);
        Host.Press("Drop");
        BoxDropped dropped = Object.FindObjectOfType<BoxDropped>();
        Assert.Equal(ProductType.Milk, dropped.ProductType);
        Assert.Equal(3, dropped.Amount);
        Assert.Equal(Player.transform.position, dropped.transform.position);
        Assert.True(Inventory.instance.IsInventoryEmpty());
        Assert.Equal(PlayerStateType.Walk, Job.CurrentState.StateType);

        Go("BoxDropped(Clone)");
        Interract();
        Assert.Equal(3, CarriedBox.Amount);
        Assert.Equal(PlayerStateType.Carry, Job.CurrentState.StateType);
        Assert.Null(Object.FindObjectOfType<BoxDropped>());
    }
}
