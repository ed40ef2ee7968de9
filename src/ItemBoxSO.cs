/*
 * Box item asset whose factory creates an ItemBox with counts of 1 and ProductType.None.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewItemData", menuName = "Inventory/BoxItem")]
public class ItemBoxSO : AmountItemSO
{
    public ProductType type;

    public override Item GetItemType()
    {
        return new ItemBox(this, 1, 1, ProductType.None);
    }
}
