/*
 * Asset holding a sellable product's name, sprite, mass, type, base cost and color.
 * SetSavedProperties rebuilds a product after loading. It finds the ProductsInformation component
 * on the object tagged "ProductsInfo", picks a random Product of the saved type, and copies all of
 * that product's fields into this instance.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Product", menuName = "Market/Product", order = 1)]
public class Product : ScriptableObject
{
    #region Exposed in inspector

    [SerializeField] private string productName;

    public Sprite ProductTexture;

    public float Mass;

    [SerializeField] private ProductType type;

    [SerializeField] private float productCost;

    [SerializeField] private Color productColor;

    #endregion
    #region Properties

    public string ProductName => productName;

    public ProductType ProductType => type;

    public float ProductCost => productCost;

    public Color ProductColor => productColor;

    #endregion
    #region Public API

    /// <summary>
    /// Заполнение после прогрузки товара в рандомное стандартное место
    /// </summary>
    /// <param name="data"></param>
    public void SetSavedProperties(ProductData data)
    {
        ProductsInformation products = GameObject.FindGameObjectWithTag("ProductsInfo").GetComponent<ProductsInformation>();

        // The product type enum is cast to an index into the Products array, so the enum order
        // must match the array order. The integer Random.Range excludes its upper bound, so every
        // entry in the list can be chosen.
        int randomProduct = Random.Range(0, products.Products[(int)data.productType].Products.Length);

        Product newInfo = products.Products[(int)data.productType].Products[randomProduct];

        // Fields are copied one by one into this asset instead of replacing the reference.
        productName = newInfo.productName;
        ProductTexture = newInfo.ProductTexture;
        type = newInfo.type;
        productCost = newInfo.productCost;
        productColor = newInfo.productColor;
        Mass = newInfo.Mass;
    }

    #endregion
}
