/*
 * Stores a product's price scaled by rack level with the factor 0.75 + 0.25 × level, so level 1
 * keeps the base cost and level 2 gives 1.25 times it.
 */
using System;

[Serializable]
public class ProductCost
{
    public float productCost { get; private set; }

    public int RackLevel { get; private set; }

    public ProductCost(Product product, int level)
    {
        productCost = product.ProductCost;
        RackLevel = level;

        productCost *= 0.75f + level * 0.25f;
    }
}
