/*
 * Mop item asset whose factory creates a MopItem from itself.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewItemData", menuName = "Inventory/Mop")]
public class MopItemSO : ItemSO
{
    public override Item GetItemType()
    {
        return new MopItem(this);
    }
}
