/*
 * An item with an amount that can be changed, and a maximum that is fixed when it is built. The
 * item data is passed to the base.
 */
using UnityEngine;

[System.Serializable]
public class AmountItem : Item
{
    [SerializeField] private int amount;
    [SerializeField] private int maxAmount;

    public int Amount { get { return amount; } set { amount = value; } }
    public int MaxAmount => maxAmount;

    public AmountItem(ItemSO data, int amount, int maxAmount) : base(data)
    {
        this.amount = amount;
        this.maxAmount = maxAmount;
    }
}
