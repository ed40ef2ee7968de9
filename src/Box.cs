/*
 * A box lying in the world that holds a product type and a count. BoxPlayerController spawns it
 * and calls FillBox and SetSettings, and every interaction method relies on the references
 * SetSettings stores. Checking whether it can be used refreshes the shared info panel. Picking it
 * up hands its contents to the controller and destroys this object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Box : InterractObject
{
    [SerializeField] private ProductType boxProductType;
    [SerializeField] private int productsInBox;
    [SerializeField] private PlayerState playerCarryState;

    private BoxPlayerController playerController;
    private PlayerJobStates playerJobStates;
    private RackInfoActiveSwicher playerUIInfo;
    private InventoryUI inventoryUI;

    private Sprite BoxSprite;

    public ProductType BoxProductType {  get { return boxProductType; } }
    public int ProductsInBox { get { return productsInBox; } }

    public void FillBox(BoxInfo info)
    {
        boxProductType = info.BoxProductType;
        productsInBox = info.ProductsInBox;
    }
    public void SetProducts(int count)
    {
        productsInBox = count;
    }
    /// <summary>
    /// Pickup happens only when the player's carried box has type None. SetBox copies this box's
    /// data and switches to the carry state, which overrides the normal state set just before.
    /// </summary>
    public override void Interract()
    {
        playerJobStates.SetNormalState();
        if (playerController.SelectedBox.BoxProductType == ProductType.None)
        {         
            playerController.SetBox(GetComponent<Box>());
            inventoryUI.ChangeSelectedItem(BoxSprite);
            inventoryUI.UpdateCountText(productsInBox, PlayerCharacteristics.instance.MaxBoxPortability);
            playerUIInfo.DeleteInfoObject(gameObject);
            Destroy(gameObject);
        }
    }

    public override void InterractWithWait()
    {
        playerJobStates.SetWaitState();
        base.InterractWithWait();
    }

    /// <summary>
    /// The panel refreshes only while the player can move. This returns true only in a state that
    /// can carry but is not the carry state, so a player already holding a box is refused.
    /// </summary>
    public override bool CheckInterractable()
    {
        if (playerJobStates.CurrentState.CanMove)
        {
            UpdateUI();
        }
        if (playerJobStates.CurrentState.CanCarry && playerJobStates.CurrentState != playerCarryState)
        {
            return true;
        }
        return false;
    }
    
    public override void LeaveInterract()
    {
        playerUIInfo.DeleteInfoObject(gameObject);
    }

    public void SetSettings(BoxPlayerController controller, PlayerJobStates playerjob, RackInfoActiveSwicher InfoSwitcher, Sprite sprite, InventoryUI invenUI)
    {
        playerController = controller;
        playerJobStates = playerjob;
        playerUIInfo = InfoSwitcher;
        BoxSprite = sprite;
        inventoryUI = invenUI;
    }

    private void UpdateUI()
    {
        playerUIInfo.SetInfoObject(gameObject);
        playerUIInfo.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BoxSprite;
        // Shows the count over the capacity, for example "7/10" for 7 products and a capacity of
        // 10.
        playerUIInfo.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = productsInBox + "/" + PlayerCharacteristics.instance.MaxBoxPortability;
    }
}
