/*
 * A storage point that keeps one amount per product type. Interacting while holding a box deposits
 * its contents. Otherwise it opens BoxStorageUI, where an entry and a slider amount are chosen,
 * and GiveBoxToPlayer turns them into a carried box. On a co-op client each change is also sent as
 * a BXC-prefixed JSON command, and ApplyNetworkProducts replaces the list from a received
 * snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using MainDataStructures;

public class BoxStorage : EventInterractObject, IDataLoad
{
    [SerializeField] private List<ProductAmount> products;
    [SerializeField] private int selectedProductID;
    [SerializeField] private BoxStorageUI UI;
    [SerializeField] private BoxPlayerController boxPlayer;
    [SerializeField] private PlayerJobStates playerJob;
    [SerializeField] private PlayerState CarryState;

    [SerializeField] private ItemBoxSO boxInfo;

    public void changeSelectedProductID(int id)
    {
        selectedProductID = id;
    }

    public int getSelectedProductId()
    {
        return selectedProductID;
    }

    public ProductAmount GetProductInfo(int index)
    {
        return products[index];
    }

    /// <summary>
    /// Runs only when the selected inventory slot is empty. The slider value becomes the box size
    /// and is subtracted from the entry. An entry at zero or below is removed, which shifts later
    /// indices: taking 5 from [A:5, B:3] leaves [B:3], and selectedProductID 0 now points at B.
    /// </summary>
    public void GiveBoxToPlayer()
    {
        if (Inventory.instance.SelectedItem.itemData == null)
        {
            ProductType selectedType = products[selectedProductID].productType;
            int takeAmount = UI.GetSliderValue();
            // The command is sent before the local change, and the local change still runs on the
            // client.
            if (CoopLanRuntime.IsClient && CoopLanRuntime.IsActive)
            {
                var cmd = new BoxCommandPacket { action = "takeStorage", productType = selectedType, amount = takeAmount };
                CoopLanRuntime.SendClientMessage?.Invoke("BXC|" + JsonUtility.ToJson(cmd));
            }
            ItemBox newBox = new ItemBox(Singleton<ProductsInformation>.Instance.Products[(int)products[selectedProductID].productType].itemSO, UI.GetSliderValue(), PlayerCharacteristics.instance.MaxBoxPortability, products[selectedProductID].productType);

            Inventory.instance.AddItem(newBox);
            PlayerJobStates.instance.SetState(CarryState);

            products[selectedProductID].TakeProducts(UI.GetSliderValue());
            if (products[selectedProductID].amount <= 0)
            {
                products.RemoveAt(selectedProductID);
            }
            UI.UpdateUI(products);
        }
    }

    /// <summary>
    /// Always returns a valid index, because a missing type gets a new entry with amount 0 appended
    /// at the end.
    /// </summary>
    public int GetProductIndex(ProductType productType)
    {
        for (int i = 0; i < products.Count; i++)
        {
            if (products[i].productType == productType) { return i; }
        }
        products.Add(new ProductAmount(0, productType));
        return products.Count - 1;
    }

    public override bool CheckInterractable()
    {
        if (playerJob.CurrentState.CanCarry && playerJob.CurrentState.CanMove)
        { return true; }
        return false;
    }

    public override void Interract()
    {
        if (CheckInterractable())
        {
            // Depositing merges the box into the entry of its type, removes inventory slot 0 and
            // returns to the normal state.
            if (Inventory.instance.SelectedItem is ItemBox)
            {
                ItemBox box = Inventory.instance.SelectedItem as ItemBox;
                if (CoopLanRuntime.IsClient && CoopLanRuntime.IsActive)
                {
                    var cmd = new BoxCommandPacket { action = "putStorage", productType = box.Type, amount = box.Amount };
                    CoopLanRuntime.SendClientMessage?.Invoke("BXC|" + JsonUtility.ToJson(cmd));
                }
                AddProductsInStorage(box);
                Inventory.instance.DeleteItem(0);
                playerJob.SetNormalState();
            }
            else
            {
                UI.ShowStorageUI(products);
                playerJob.SetWaitState();
                OnInterractEvent.Invoke();
            }
        }
    }

    /// <summary>
    /// Rebuilding through AddProductsInStorage merges saved entries that share a type into one.
    /// </summary>
    public void Load(GameData gameData)
    {
        products.Clear();
        ProductAmount[] newArr = new ProductAmount[gameData.marketData.boxStorageData.savedProducts.Length];
        for(int i = 0; i < newArr.Length; i++)
        {
            newArr[i] = new ProductAmount(gameData.marketData.boxStorageData.savedProducts[i].amount, gameData.marketData.boxStorageData.savedProducts[i].productType);
        }
        AddProductsInStorage(newArr);
    }

    /// <summary>
    /// Each amount is added to the entry for its type, which is created when absent.
    /// </summary>
    public void AddProductsInStorage(ProductAmount[] Products) 
    {
        for (int i = 0; i < Products.Length; i++)
        {
            products[GetProductIndex(Products[i].productType)].AddProducts(Products[i].amount);
        }
    }
    public void AddProductsInStorage(BoxInfo[] Products)
    {
        for (int i = 0; i < Products.Length; i++)
        {
            products[GetProductIndex(Products[i].BoxProductType)].AddProducts(Products[i].ProductsInBox);
        }
    }
    public void AddProductsInStorage(ItemBox box)
    {
        products[GetProductIndex(box.Type)].AddProducts(box.Amount);
    }

    public List<ProductAmount> GetProducts()
    { return products; }

    /// <summary>
    /// Unlike the add methods, the snapshot is copied entry by entry without merging types. The UI
    /// redraws only while its panel is active.
    /// </summary>
    public void ApplyNetworkProducts(ProductAmountNetworkData[] networkProducts)
    {
        if (products == null) products = new List<ProductAmount>();
        products.Clear();
        if (networkProducts != null)
        {
            for (int i = 0; i < networkProducts.Length; i++)
                products.Add(new ProductAmount(networkProducts[i].amount, networkProducts[i].productType));
        }
        if (UI != null && UI.GetActivePanel())
            UI.UpdateUI(products);
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
