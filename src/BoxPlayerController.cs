/*
 * Tracks the box the player carries as a BoxInfo, where type None means empty hands. SetBox
 * switches to the carry state and fills the inventory slot. Pressing Drop spawns a Box at the
 * player's position and clears the slot, which returns the player to the normal state. Saved boxes
 * are respawned through SpawnSavedBox, and Load puts a saved carried box into the inventory.
 */
using UnityEngine;

public class BoxPlayerController : MonoBehaviour, IDataLoad
{
    [SerializeField] private GameObject BoxPrefab;
    [SerializeField] private BoxInfo selectedBox;


    [Header("PlayerState")]
    [SerializeField] private PlayerState CarryState;
    [SerializeField] private PlayerState NormalState;

    [Header("Scripts")]
    [SerializeField] private ProductsInformation productInfo;
    [SerializeField] private BoxPlayerController boxPlayerController;
    [SerializeField] private PlayerJobStates playerJob;
    [SerializeField] private RackInfoActiveSwicher playerUIInfo;
    [SerializeField] private InventoryUI inventoryUI;
    private Transform PlayerTranform;

    public BoxInfo SelectedBox { get { return selectedBox; } }

    private void Start()
    {
        // Throws if no object is tagged Player, because the lookup then returns null.
        PlayerTranform = GameObject.FindGameObjectWithTag("Player").transform;
        boxPlayerController = GetComponent<BoxPlayerController>();
    }

    private void Update()
    {
        if (Input.GetButtonDown("Drop") && selectedBox.BoxProductType != ProductType.None)
        {
            SpawnBox();
        }
    }

    public void SetBox(Box newBox)
    {
        playerJob.SetState(CarryState);
        // Product sprites are looked up by the enum's integer value, so Products needs an entry at
        // every type index used.
        inventoryUI.ChangeSelectedItem(productInfo.Products[(int)newBox.BoxProductType].BoxProductTypeSprite);
        inventoryUI.UpdateCountText(newBox.ProductsInBox, PlayerCharacteristics.instance.MaxBoxPortability);
        // Stores a copy, so nothing refers to the Box, which is destroyed after pickup.
        selectedBox = new BoxInfo(newBox);
    }

    public void SetBox(BoxInfo newBox)
    {
        playerJob.SetState(CarryState);
        inventoryUI.ChangeSelectedItem(productInfo.Products[(int)newBox.BoxProductType].BoxProductTypeSprite);
        inventoryUI.UpdateCountText(newBox.ProductsInBox, PlayerCharacteristics.instance.MaxBoxPortability);
        selectedBox = new BoxInfo(newBox);
    }

    public void ClearSelectedBox() 
    {
        playerJob.SetState(NormalState);
        inventoryUI.ChangeSelectedItem(null);
        inventoryUI.DisableCountText();
        selectedBox = new BoxInfo(ProductType.None, 0);
    }

    /// <summary>
    /// FillBox copies selectedBox before ClearSelectedBox replaces it. Clearing first would fill
    /// the new box with type None and 0.
    /// </summary>
    private void SpawnBox()
    {
        GameObject newBoxObject = Instantiate(BoxPrefab, PlayerTranform.position, Quaternion.identity);
        Box newBox = newBoxObject.GetComponent<Box>();
        newBox.FillBox(selectedBox);
        newBoxObject.GetComponent<SpriteRenderer>().sprite = productInfo.Products[(int)selectedBox.BoxProductType].BoxProductTypeSprite;
        newBox.SetSettings(boxPlayerController, playerJob, playerUIInfo, productInfo.Products[(int)selectedBox.BoxProductType].BoxProductTypeSprite, inventoryUI);
        ClearSelectedBox();
    }

    /// <summary>
    /// position holds x at index 0 and y at index 1.
    /// </summary>
    public void SpawnSavedBox(float[] position, ProductType type, int productCount)
    {
        GameObject SavedBox = Instantiate(BoxPrefab, new Vector2(position[0], position[1]), Quaternion.identity);
        Box SavedBoxComponent = SavedBox.GetComponent<Box>();
        SavedBoxComponent.FillBox(new BoxInfo(type, productCount));

        SavedBoxComponent.SetSettings(boxPlayerController, playerJob, playerUIInfo, productInfo.Products[(int)type].BoxProductTypeSprite,inventoryUI);
        SavedBox.GetComponent<SpriteRenderer>().sprite = productInfo.Products[(int)type].BoxProductTypeSprite;
    }

    /// <summary>
    /// A carried box is restored as an ItemBox in the inventory at the current capacity, not into
    /// selectedBox. Nothing happens for type None.
    /// </summary>
    public void Load(GameData gameData)
    {
        PlayerBoxData box = gameData.playerData.playerBoxData;
        if (box.playerBoxProductType != ProductType.None)
        {
            ItemBoxSO itemSO = productInfo.Products[(int)box.playerBoxProductType].itemSO;
            Inventory.instance.AddItem(new ItemBox(itemSO, box.playerBoxCountProducts, PlayerCharacteristics.instance.MaxBoxPortability, box.playerBoxProductType));
            playerJob.SetState(CarryState);
        }
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
