using System.Collections.Generic;
using UnityEngine;

public class OrderManager : MonoBehaviour
{
    [SerializeField] private List<Order> orders;
    [SerializeField] private int secondsToDelivery;

    public List<Order> GetOrder()
    {
        return orders;
    }

    public int GetSecondsToDelivery()
    {
        return secondsToDelivery;
    }

    public void ApplyNetworkOrders(OrderData[] networkOrders, int networkSecondsToDelivery)
    {
        orders.Clear();
        for (int i = 0; i < networkOrders.Length; i++)
        {
            orders.Add(new Order(networkOrders[i].orderType, networkOrders[i].orderCount));
        }

        secondsToDelivery = networkSecondsToDelivery;
    }
}
