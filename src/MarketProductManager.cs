/*
 * Tallies how many products of each type sit on bought racks and whether the market holds none at
 * all. Start rebuilds the per-type list, passes this manager to every rack under
 * RackParentTranform and runs the first tally. UpdateProductInfo recounts from scratch on each
 * call. Every child of that parent is expected to carry a Rack component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MarketProductManager : MonoBehaviour
{
    [SerializeField] Transform RackParentTranform;

    [SerializeField] private List<RackProducts> productsOnRacks;
    public List<RackProducts> ProductsOnRacks => productsOnRacks;

    private bool emptyMarket;
    public bool EmptyMarket
    {
        get { return emptyMarket; }
    }

    private void Start()
    {
        // Entries are made for numeric values 1 up to the largest ProductType, replacing any
        // serialized list. With a largest value of 4 the types are 1, 2, 3 and 4, and value 0 gets
        // no entry.
        var maxValue = System.Enum.GetValues(typeof(ProductType)).Cast<ProductType>().Max();
        productsOnRacks = new List<RackProducts>();
        for (int i = 0; i < (int)maxValue; i++)
        {
            productsOnRacks.Add(new RackProducts((ProductType)(i+1)));
        }

        for (int i = 0; i < RackParentTranform.childCount; i++)
        {
            RackParentTranform.GetChild(i).gameObject.GetComponent<Rack>().RackProducts.SetProductManager(GetComponent<MarketProductManager>());
        }

        UpdateProductInfo();
    }

    public void UpdateProductInfo()
    {
        bool isEmptyMarket = true;

        for (int i = 0; i < productsOnRacks.Count; i++)
        {
            productsOnRacks[i].CountOfProduct = 0;
            for (int j = 0; j < RackParentTranform.childCount; j++)
            {
                // Racks not yet bought are skipped, so their contents count neither toward the
                // totals nor against emptiness.
                if (productsOnRacks[i].TypeOfProduct == RackParentTranform.GetChild(j).GetComponent<Rack>().RackProducts.ProductType && RackParentTranform.GetChild(j).GetComponent<Rack>().RackUpgradeing.RackBuyed)
                {
                    productsOnRacks[i].CountOfProduct += RackParentTranform.GetChild(j).GetComponent<Rack>().RackProducts.ProductsInRack;
                    if (productsOnRacks[i].CountOfProduct != 0)
                    {
                        isEmptyMarket = false;
                    }
                }
            }
        }

        emptyMarket = isEmptyMarket;
    }
}

[System.Serializable]
public class RackProducts
{
    public ProductType TypeOfProduct;
    public int CountOfProduct;

    public RackProducts(ProductType type)
    {
        TypeOfProduct = type;
    }
}
