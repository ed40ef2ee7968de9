/*
 * Item asset whose factory creates an AmountItem with both counts set to 1.
 */
using UnityEngine;

public class AmountItemSO : ItemSO
{
    public override Item GetItemType()
    {
        return new AmountItem(this, 1, 1);
    }
}
