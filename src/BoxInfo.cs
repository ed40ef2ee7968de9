/*
 * A serializable copy of a box's product type and count, used to carry, spawn and save boxes
 * without a world object.
 */
using UnityEngine;

[System.Serializable]
public class BoxInfo
{
    [SerializeField] private ProductType boxProductType;
    [SerializeField] private int productsInBox;

    public ProductType BoxProductType { get { return boxProductType; } }
    public int ProductsInBox {  get { return productsInBox; } }

    public BoxInfo(Box box)
    {
        boxProductType = box.BoxProductType;
        productsInBox = box.ProductsInBox;
    }
    public BoxInfo(ProductType type, int productCount)
    {
        boxProductType = type;
        productsInBox = productCount;
    }

    /// <summary>
    /// Copies the fields, so a later SetProducts call on either instance leaves the other
    /// unchanged.
    /// </summary>
    public BoxInfo(BoxInfo boxinfo)
    {
        boxProductType = boxinfo.boxProductType;
        productsInBox = boxinfo.productsInBox;
    }
    public void SetProducts(int count)
    {
        productsInBox = count;
    }
}
