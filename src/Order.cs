/*
 * A product type and count fixed at construction; OrderManager queues these and Truck turns each
 * into a box.
 */
using System;
using UnityEngine;

[Serializable]
public class Order
{
    [SerializeField] private ProductType productType;
    [SerializeField] private int productCount;

    public ProductType ProductType => productType;
    public int ProductCount => productCount;

    public Order(ProductType type, int count)
    {
        productType = type;
        productCount = count;
    }
}
