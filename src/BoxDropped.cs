/*
 * Represents a dropped box that holds an ItemBox and can be picked up into the player's inventory.
 * A box is filled either from an existing ItemBox or from a product type and amount received over
 * the network. Either way, its sprite comes from the product table. Picking it up sends a client
 * command when co-op is active, then moves the box into the inventory only if the inventory is
 * empty. The state is saved as JSON with the box's position and item ID, which loading uses to
 * restore both.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoxDropped : StateObject
{
    [SerializeField] private ItemBox itemInfo;
    [SerializeField] private int networkId;
    [SerializeField] private PlayerState playerCarryState;

    public void FillBox(ItemBox info)
    {
        itemInfo = info;
        GetComponent<SpriteRenderer>().sprite = Singleton<ProductsInformation>.Instance.Products[(int)itemInfo.Type].BoxProductTypeSprite;
    }

    public void FillNetworkBox(ProductType type, int amount)
    {
        ItemBoxSO itemSO = Singleton<ProductsInformation>.Instance.Products[(int)type].itemSO;
        // Network boxes are rebuilt with the player's current MaxBoxPortability as their capacity.
        itemInfo = new ItemBox(itemSO, amount, PlayerCharacteristics.instance.MaxBoxPortability, type);
        GetComponent<SpriteRenderer>().sprite = Singleton<ProductsInformation>.Instance.Products[(int)type].BoxProductTypeSprite;
    }

    public int NetworkId => networkId;
    /// <summary>
    /// Before any fill, itemInfo is null, so the box reports ProductType.None and an amount of 0.
    /// </summary>
    public ProductType ProductType => itemInfo == null ? global::ProductType.None : itemInfo.Type;
    public int Amount => itemInfo == null ? 0 : itemInfo.Amount;

    public void SetNetworkId(int id)
    {
        networkId = id;
    }

    public void SetProducts(int count)
    {
        itemInfo.Amount = count;
    }

    public void PickupBox()
    {
        // The command is sent before the inventory check and does not depend on it, so it goes out
        // even when the local pickup does not happen.
        if (CoopLanRuntime.IsClient && CoopLanRuntime.IsActive)
        {
            BoxCommandPacket pkg = new BoxCommandPacket
            {
                action = "pickup",
                networkId = networkId,
                productType = ProductType,
                amount = Amount
            };
            CoopLanRuntime.SendClientMessage?.Invoke("BXC|" + JsonUtility.ToJson(pkg));
        }

        // The player always returns to the normal state, even if the pickup fails because the
        // inventory is full.
        PlayerJobStates.instance.SetNormalState();
        if (Inventory.instance.IsInventoryEmpty())
        {
            // The item's sprite is switched to the box sprite for this product type before the
            // item enters the inventory.
            itemInfo.itemData.ItemSprite = Singleton<ProductsInformation>.Instance.Products[(int)itemInfo.Type].BoxProductTypeSprite;
            Inventory.instance.AddItem(itemInfo);

            RackInfoActiveSwicher contextRackInfo = GetContextRackInfo();
            if (contextRackInfo != null)
            {
                // The info panel entry is removed before the object is destroyed, so the panel
                // does not keep a reference to it.
                contextRackInfo.DeleteInfoObject(gameObject);
            }

            PlayerJobStates.instance.SetState(playerCarryState);
            Destroy(gameObject);
        }
    }

    public void UpdateUI()
    {
        RackInfoActiveSwicher contextRackInfo = GetContextRackInfo();
        if (contextRackInfo == null)
        {
            return;
        }

        contextRackInfo.SetInfoObject(gameObject);
        // The panel's first child holds an Image at child 0 and a text label at child 1.
        contextRackInfo.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = Singleton<ProductsInformation>.Instance.Products[(int)itemInfo.Type].BoxProductTypeSprite;
        // For example, an amount of 3 with a MaxBoxPortability of 10 shows "3/10".
        contextRackInfo.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = itemInfo.Amount.ToString() + "/" + PlayerCharacteristics.instance.MaxBoxPortability.ToString();
    }

    private RackInfoActiveSwicher GetContextRackInfo()
    {
        PlayerInterract context = InterractObject.CurrentPlayerInterractContext;
        if (context != null)
        {
            return context.RackInfo;
        }

        return RackInfoActiveSwicher.instance;
    }

    public override void OnLoadState(int ID)
    {
        // An ID of -1 keeps the ID the object already has.
        if (ID != -1)
        {
            this.ID = ID;
        }

        BoxDroppedData box = JsonUtility.FromJson<BoxDroppedData>(Singleton<Save>.Instance.GetGameData().objectsData.GetStateByID[id].data);
        transform.position = new Vector2(box.posX, box.posY);

        itemInfo = box.boxInfo;
        // itemData is taken from the inventory database by the saved itemID, not from the
        // deserialized box.
        itemInfo.itemData = Inventory.instance.database.items[box.itemID];

        GetComponent<SpriteRenderer>().sprite = Singleton<ProductsInformation>.Instance.Products[(int)itemInfo.Type].BoxProductTypeSprite;
    }

    public override string GetState()
    {
        BoxDroppedData box = new BoxDroppedData();
        box.posX = transform.position.x;
        box.posY = transform.position.y;
        box.boxInfo = itemInfo;
        // Only the item ID is stored, so that OnLoadState can look the item up again.
        box.itemID = itemInfo.itemData.ItemID;
        return JsonUtility.ToJson(box);
    }

    /// <summary>
    /// Holds the JSON shape that GetState writes and OnLoadState reads.
    /// </summary>
    [Serializable]
    public class BoxDroppedData
    {
        public float posX, posY;
        public ItemBox boxInfo;
        public int itemID;
    }
}
