/*
 * An AmountItem that also carries a product type. Dropping it first returns the player to the
 * normal job state. In an active client session it sends a drop command with the type, amount and
 * position, and spawns nothing itself. Otherwise it spawns the item's prefab at the dropper's
 * position and passes this box to FillBox on the prefab's BoxDropped.
 */
using UnityEngine;

[System.Serializable]
public class ItemBox : AmountItem
{
    [SerializeField] private ProductType type;

    public ProductType Type => type;

    public ItemBox(ItemSO data, int amount, int maxAmount, ProductType type) : base(data, amount, maxAmount)
    {
        this.type = type;
    }

    public override void Drop(GameObject droppedObject)
    {
        PlayerJobStates.instance.SetNormalState();
        Vector3 position = droppedObject.transform.position;

        // A client asks the host to spawn the box; the host's snapshot shows it.
        if (CoopLanRuntime.IsClient && CoopLanRuntime.IsActive)
        {
            BoxCommandPacket packet = new BoxCommandPacket
            {
                action = "drop",
                productType = Type,
                amount = Amount,
                x = position.x,
                y = position.y
            };
            CoopLanRuntime.SendClientMessage?.Invoke("BXC|" + JsonUtility.ToJson(packet));
            return;
        }

        GameObject droppedBox = Object.Instantiate(itemData.Prefab, position, Quaternion.identity);
        droppedBox.GetComponent<BoxDropped>().FillBox(this);
    }
}
