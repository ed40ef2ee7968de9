/*
 * Asset grouping one product type: its display name, sprites, type cost, box item asset, and the
 * Product variants that Product.SetSavedProperties draws from.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Product", menuName = "Market/ProductInfo", order = 2)]
public class ProductInfo : ScriptableObject
{
    public string ProductTypeName;

    public Sprite ProductTypeSprite;

    public Sprite BoxProductTypeSprite;

    public float CostProductType;

    public ItemBoxSO itemSO;

    public Product[] Products;
}
