/*
 * Keeps a buyer's shopping list as NeededProduct entries, each holding a product type and a
 * remaining count, and is marked serializable so Unity can store it. Entries are looked up by
 * type, counted up and down, and removed when their count reaches exactly zero.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class BuyList
{
    [SerializeField]
    private List<NeededProduct> needProductList;
    public List<NeededProduct> NeedProductList { get { return needProductList; } }

    /// <summary>
    /// Returns the list index of the first entry of that type, or -1 when there is none; this index
    /// is what DeleteProduct(int, int) expects.
    /// </summary>
    public int GetNeededProductID(ProductType type)
    {
        for (int i = 0; i < needProductList.Count; i++)
        {
            if (needProductList[i].NeedProductType == type)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Subtracting more than remains leaves a negative count that is not removed, since only
    /// exactly zero removes the entry.
    /// </summary>
    public void DeleteProduct(int ID, int count)
    {
        needProductList[ID].NeedCount -= count;
        if (needProductList[ID].NeedCount == 0)
            needProductList.RemoveAt(ID);
    }
    public void DeleteProduct(ProductType type)
    {
        for (int i = 0; i < needProductList.Count; i++)
        {
            if (needProductList[i].NeedProductType == type)
            {
                needProductList[i].NeedCount--;
                if (needProductList[i].NeedCount == 0)
                    needProductList.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// Adds one to an existing entry of that type, or appends a new entry with count 1.
    /// </summary>
    public void AddProductToList(ProductType type)
    {
        for (int i = 0; i < needProductList.Count; i++)
        {
            if (needProductList[i].NeedProductType == type)
            {
                needProductList[i].NeedCount++;
                return;
            }
        }
        needProductList.Add(new NeededProduct(1, type));
    }
    /// <summary>
    /// Replaces the list with a new empty one rather than clearing the old instance.
    /// </summary>
    public void ClearList()
    {
        needProductList = new List<NeededProduct>();
    }
}

[System.Serializable]
public class NeededProduct
{
    public int NeedCount;
    public ProductType NeedProductType;
    public NeededProduct(int needCount, ProductType needProductType)
    {
        NeedCount = needCount;
        NeedProductType = needProductType;
    }
}
