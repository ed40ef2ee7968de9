/*
 * Holds editor-authored item data, which can build an Item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewItemData", menuName = "Inventory/ItemSO")]
public class ItemSO : ScriptableObject
{
    public int ItemID;
    public ItemDatabase database;
    public string ItemName;
    public string ItemDescription;
    public Sprite ItemSprite;
    public GameObject Prefab;

    public virtual Item GetItemType()
    {
        // Subclasses can override this to return a different Item type.
        return new Item(this);
    }
}
