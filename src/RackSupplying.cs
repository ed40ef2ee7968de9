/*
 * Interaction point on a child of a Rack that moves products from the box in the player's first
 * inventory slot onto that rack. CheckInterractable allows use only when that box matches the
 * rack's product type and the rack is not full. InterractWithWait puts the player into SupplyState
 * before the base wait, and Interract performs the transfer. A co-op LAN client also sends a
 * supplyRack packet and then applies the same change locally. Afterwards the box keeps what did
 * not fit or is removed when empty, and the player's state is restored to match.
 */
using UnityEngine;

public class RackSupplying : EventInterractObject
{
    #region MonoBehaviour

    private Rack ParentRack;

    private InventoryUI inventoryUI;

    #endregion


    [SerializeField] private PlayerState SupplyState;

    private void Start()
    {
        WaitInterracing = true;
        // Requires this object to be a direct child of the object that carries the Rack component.
        ParentRack = transform.parent.GetComponent<Rack>();
        inventoryUI = GameObject.FindGameObjectWithTag("InventoryUI").GetComponent<InventoryUI>();
    }

    public override void Interract()
    {
        // Only inventory slot 0 is considered. The as-cast yields null when that item is not an
        // ItemBox, and the transfer is then skipped.
        ItemBox box = Inventory.instance.Items[0] as ItemBox;

        if (box != null && box.Type == ParentRack.RackProducts.ProductType)
        {
            AddProductsFromBox(box);
        }

        // The event fires after every interaction, including one where nothing was transferred.
        OnInterractEvent.Invoke();
    }


    public override bool CheckInterractable()
    {
        if (!base.CheckInterractable())
        {
            return false;
        }

        ItemBox box = Inventory.instance.Items[0] as ItemBox;

        // A full rack blocks the interaction, so AddProducts is only reached when at least one
        // product can fit.
        if (box != null &&
            box.Type == ParentRack.RackProducts.ProductType &&
            ParentRack.RackProducts.ProductsInRack < ParentRack.RackProducts.MaxProductsInRack)
        { return true; }

        return false;
    }

    /// <summary>
    /// Переопределение на ожидание
    /// </summary>
    public override void InterractWithWait()
    {
        PlayerInterract context = CurrentPlayerInterractContext;
        if (context != null && context.PlayerJobStates != null)
        {
            // Entering SupplyState makes PlayerJobStates record the state that was active before
            // it, and AddProductsFromBox later returns to that state.
            context.PlayerJobStates.SetState(SupplyState);
        }

        base.InterractWithWait();
    }

    #region Interraction

    private void AddProductsFromBox(ItemBox box)
    {
        // The packet carries the whole box amount rather than the part that fits; the receiver is
        // given the rack index and type to apply the same transfer.
        if (CoopLanRuntime.IsClient && CoopLanRuntime.IsActive)
        {
            BoxCommandPacket packet = new BoxCommandPacket
            {
                action = "supplyRack",
                rackIndex = GetRackIndex(ParentRack),
                productType = box.Type,
                amount = box.Amount
            };
            // The message is the "BXC|" prefix followed by the packet's JSON. The null-conditional
            // call sends nothing when no sender is registered.
            CoopLanRuntime.SendClientMessage?.Invoke("BXC|" + JsonUtility.ToJson(packet));
        }

        int returnableValue = ParentRack.RackProducts.AddProducts(box.Amount);
        // The box keeps only the overflow returned by AddProducts. For example, 5 carried into a
        // rack with room for 2 leaves 3.
        box.Amount = returnableValue;

        inventoryUI.UpdateCountText(returnableValue, PlayerCharacteristics.instance.MaxBoxPortability);

        // An emptied box is removed and the player goes back to the normal state; otherwise the
        // player leaves SupplyState for the state that was active before it.
        if (box.Amount <= 0)
        {
            Inventory.instance.DeleteItem(0);

            PlayerInterract context = CurrentPlayerInterractContext;
            if (context != null && context.PlayerJobStates != null)
            {
                context.PlayerJobStates.SetNormalState();
            }
        }
        else
        {
            PlayerInterract context = CurrentPlayerInterractContext;
            if (context != null && context.PlayerJobStates != null)
            {
                context.PlayerJobStates.ReturnPreviousState();
            }
        }
    }

    /// <summary>
    /// Counts only siblings that carry a Rack, so other children under the same parent do not shift
    /// the index. For example, children [Rack, Label, Rack] give the second rack index 1, not its
    /// sibling index 2. A rack with no parent uses its plain sibling index, and a null rack gives
    /// -1.
    /// </summary>
    private int GetRackIndex(Rack rack)
    {
        if (rack == null || rack.transform.parent == null)
        {
            return rack != null ? rack.transform.GetSiblingIndex() : -1;
        }

        int index = 0;
        for (int i = 0; i < rack.transform.parent.childCount; i++)
        {
            Rack child = rack.transform.parent.GetChild(i).GetComponent<Rack>();
            if (child == null)
            {
                continue;
            }
            if (rack.transform.parent.GetChild(i) == rack.transform)
            {
                return index;
            }
            index++;
        }
        return rack.transform.GetSiblingIndex();
    }

    #endregion
}
