/*
 * Keeps orders and the truck's boxes in step between host and clients. The host sends an "OS|"
 * snapshot every sendIntervalSeconds, and sends one at once after Initialize or after it runs a
 * client's "OC|" command. A client only stores the newest snapshot text. Update then applies it on
 * the main loop, so snapshots that arrive within one frame collapse into the last one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoopLanOrderSync : MonoBehaviour
{
    [SerializeField] private OrderManager orderManager;
    [SerializeField] private Truck truck;
    [SerializeField] private float sendIntervalSeconds = 0.5f;

    private bool isHost;
    private float sendTimer;
    private bool forceSendSnapshot;
    private string pendingSnapshotJson;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        if (orderManager == null)
        {
            orderManager = FindObjectOfType<OrderManager>();
        }

        if (truck == null)
        {
            truck = FindObjectOfType<Truck>();
        }

        // Forces the first BuildOutgoingMessages call to send, whatever the timer says.
        forceSendSnapshot = true;
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost || orderManager == null)
        {
            return;
        }

        // Each call adds fixedDeltaTime, so the interval is kept when this is called once per
        // fixed step.
        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
        {
            return;
        }

        sendTimer = 0f;
        forceSendSnapshot = false;

        List<Order> orders = orderManager.GetOrder();
        OrderData[] ordersData = new OrderData[orders.Count];
        for (int i = 0; i < orders.Count; i++)
        {
            ordersData[i] = new OrderData(orders[i]);
        }

        OrderSnapshotPacket packet = new OrderSnapshotPacket
        {
            orders = ordersData,
            secondsToDelivery = orderManager.GetSecondsToDelivery(),
            truckBoxes = truck.GetBoxes()
        };

        messages.Add("OS|" + JsonUtility.ToJson(packet));
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("OC|"))
        {
            if (!isHost)
            {
                return;
            }

            OrderCommandPacket command = JsonUtility.FromJson<OrderCommandPacket>(line.Substring("OC|".Length));
            if (command != null)
            {
                ExecuteCommand(command);
                // After a command, the next build sends at once, so clients see the result without
                // waiting out the interval.
                forceSendSnapshot = true;
            }

            return;
        }

        if (!line.StartsWith("OS|") || isHost)
        {
            return;
        }

        // Overwrites any snapshot not yet applied; only the latest matters.
        pendingSnapshotJson = line.Substring("OS|".Length);
    }

    private void Update()
    {
        if (isHost || orderManager == null || string.IsNullOrEmpty(pendingSnapshotJson))
        {
            return;
        }

        string snapshotJson = pendingSnapshotJson;
        // The pending text is cleared before parsing, so a snapshot that fails to parse is dropped
        // rather than retried each frame.
        pendingSnapshotJson = null;
        OrderSnapshotPacket packet = JsonUtility.FromJson<OrderSnapshotPacket>(snapshotJson);
        if (packet == null || packet.orders == null)
        {
            return;
        }

        orderManager.ApplyNetworkOrders(packet.orders, packet.secondsToDelivery);
        truck.SetBoxes(packet.truckBoxes);
    }

    private void ExecuteCommand(OrderCommandPacket command)
    {
        // The action "order" places an order for the product type cast to int. "unload" acts as if
        // the truck were used. Other actions are ignored.
        if (command.action == "order")
        {
            orderManager.MakeOrder((int)command.productType);
            return;
        }

        if (command.action == "unload")
        {
            truck.Interract();
        }
    }
}
