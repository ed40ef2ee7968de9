/*
 * A buyer's purchases as two parallel lists. AddProduct appends to both, so index i of products
 * matches the ProductCost built for it from the rack level.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuyerCart
{
    [SerializeField] private List<Product> products;
    [SerializeField] private List<ProductCost> productsCosts;

    public List<Product> Products { get { return products; } }
    public List<ProductCost> ProductsCosts { get { return productsCosts; } }

    public void AddProduct(Product product, int RackLevel)
    {
        products.Add(product);
        productsCosts.Add(new ProductCost(product,RackLevel));
    }

    public Product GetProduct(int i)
    {
        return products[i];
    }
}
