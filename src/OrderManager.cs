/*
 * Queues product orders and delivers them in one batch. On the host, MakeOrder refuses locked
 * types or short money, charges the cost and appends an order. An order into an empty queue also
 * resets the timer and starts the countdown, which hands all queued orders to the truck at zero. A
 * client only sends an order command. Snapshots and saves overwrite the queue and the timer
 * through ApplyNetworkOrders, which starts no countdown itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderManager : MonoBehaviour, IDataLoad
{
    [SerializeField] private List<Order> orders;
    [SerializeField] private int secondsToDelivery;
    [SerializeField] private int deliveryTime;
    [SerializeField] private int productsInOrder;
    [SerializeField] private MoneyManager moneyManager;
    [SerializeField] private OrderProductsLocker productsLocker;
    [SerializeField] private Truck truck;

    public List<Order> GetOrder()
    {
        return orders;
    }

    public int GetSecondsToDelivery()
    {
        return secondsToDelivery;
    }

    // Заказывает коробку товара: оплата сразу, доставка грузовиком
    public void MakeOrder(int productType)
    {
        ProductType type = (ProductType)productType;
        if (CoopLanRuntime.IsClient)
        {
            OrderCommandPacket command = new OrderCommandPacket
            {
                action = "order",
                productType = type
            };
            CoopLanRuntime.SendClientMessage?.Invoke("OC|" + JsonUtility.ToJson(command));
            return;
        }

        // The cost is one product's price times productsInOrder, indexed by the raw type number.
        // For example, a price of 2.5 with productsInOrder 10 costs 25, so the order is refused
        // when Money is 24.
        float cost = Singleton<ProductsInformation>.Instance.Products[productType].CostProductType * productsInOrder;
        if (!productsLocker.IsUnlocked(type) || moneyManager.Money < cost)
        {
            return;
        }

        MarketStats.instance.MoneyStatistics.AddSupplySpending(cost);
        moneyManager.RemoveMoney(cost);
        if (orders.Count == 0)
        {
            secondsToDelivery = deliveryTime;
            StartCoroutine(WaitForDelivery());
        }
        orders.Add(new Order(type, productsInOrder));
    }

    // Первый заказ запускает отсчёт, следующие едут той же доставкой
    private IEnumerator WaitForDelivery()
    {
        // The timer is reread every second, so a value written by ApplyNetworkOrders during the
        // wait moves the delivery.
        while (secondsToDelivery > 0)
        {
            yield return new WaitForSeconds(1f);
            secondsToDelivery--;
        }

        truck.AddBoxes(orders);
        orders.Clear();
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

    public void Load(GameData gameData)
    {
        OrderManagerData data = gameData.marketData.orderManagerData;
        ApplyNetworkOrders(data.ordersData, data.secondsToDelivery);
        // With zero seconds saved, the loop is skipped and the orders go to the truck at once.
        if (orders.Count > 0)
        {
            StartCoroutine(WaitForDelivery());
        }
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
