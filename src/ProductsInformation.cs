using UnityEngine;

public class ProductsInformation : Singleton<ProductsInformation>
{
    // Indexed by (int)ProductType; index 0 stands for None.
    [SerializeField] private ProductInfo[] products;

    public ProductInfo[] Products => products;
}
