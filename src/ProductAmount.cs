/*
 * A mutable count of one product type. TakeProducts has no lower bound, and BoxStorage drops
 * entries that reach zero or below.
 */
using UnityEngine;

[System.Serializable]
public class ProductAmount
{
    public int amount;
    public ProductType productType;
    public ProductAmount(int Amount, ProductType ProductType)
    {
        amount = Amount;
        productType = ProductType;
    }

    public void TakeProducts(int Amount)
    {
        amount -= Amount;
    }  

    public void AddProducts(int Amount)
    {
        amount += Amount;
    }
}
