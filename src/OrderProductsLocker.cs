/*
 * Tracks which product types may be ordered; unlocking a type that is already unlocked adds
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderProductsLocker : MonoBehaviour
{
    [SerializeField] private List<ProductType> unlockedProducts;

    public void UnlockProduct(ProductType type)
    {
        if (!unlockedProducts.Contains(type))
        {
            unlockedProducts.Add(type);
        }
    }

    public bool IsUnlocked(ProductType type)
    {
        return unlockedProducts.Contains(type);
    }
}
