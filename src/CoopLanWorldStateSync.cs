/*
 * The host packs money, market score, money statistics, game time and storage products into a
 * "WS|" snapshot. It sends one each interval, or at once after Initialize. A client keeps only the
 * newest snapshot text and applies it in Update. Scene objects that are not assigned are looked
 * up. This happens again before each apply, so objects that appear later are still found. Each
 * part is applied only when its target object exists.
 */
using System.Collections.Generic;
using MainDataStructures;
using UnityEngine;

public class CoopLanWorldStateSync : MonoBehaviour
{
    [SerializeField] private MoneyManager moneyManager;
    [SerializeField] private Market market;
    [SerializeField] private MarketStats marketStats;
    [SerializeField] private GameTime gameTime;
    [SerializeField] private BoxStorage boxStorage;
    [SerializeField] private float sendIntervalSeconds = 0.5f;

    private bool isHost;
    private float sendTimer;
    private bool forceSendSnapshot;
    private string pendingSnapshotJson;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        ResolveReferences();
        forceSendSnapshot = true;
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost)
        {
            return;
        }

        // Counts fixedDeltaTime per call, as the other sync components do, so the interval holds
        // at one call per fixed step.
        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
        {
            return;
        }

        sendTimer = 0f;
        forceSendSnapshot = false;
        messages.Add("WS|" + JsonUtility.ToJson(BuildSnapshot()));
    }

    public void HandleIncomingLine(string line)
    {
        if (!line.StartsWith("WS|") || isHost)
        {
            return;
        }

        pendingSnapshotJson = line.Substring("WS|".Length);
    }

    private void Update()
    {
        if (isHost || string.IsNullOrEmpty(pendingSnapshotJson))
        {
            return;
        }

        string snapshotJson = pendingSnapshotJson;
        // Cleared before parsing, so a bad snapshot is not retried every frame.
        pendingSnapshotJson = null;
        WorldStatePacket packet = JsonUtility.FromJson<WorldStatePacket>(snapshotJson);
        if (packet == null)
        {
            return;
        }

        // Looks up again before applying, in case targets were missing at Initialize.
        ResolveReferences();
        if (moneyManager != null)
        {
            moneyManager.SetNetworkMoney(packet.money);
        }

        if (market != null)
        {
            market.ApplyNetworkScore(packet.marketScore);
        }

        // The day's figures on the end-of-day panel stay until the next day starts.
        if (marketStats != null && packet.statistics != null && (packet.time == null || !packet.time.isDayEnded))
        {
            MoneyStatistics s = packet.statistics;
            marketStats.ApplyNetworkStatistics(s.Renevue, s.RackSpending, s.RackUpgradeSpending, s.SupplySpending, s.TotalRenevue);
        }

        if (gameTime != null && packet.time != null)
        {
            gameTime.ApplyNetworkTime(packet.time.day, packet.time.time, packet.time.isDayEnded);
        }

        if (boxStorage != null)
        {
            // Storage products are applied even when the array is empty.
            boxStorage.ApplyNetworkProducts(packet.storageProducts);
        }
    }

    private WorldStatePacket BuildSnapshot()
    {
        WorldStatePacket packet = new WorldStatePacket();
        // A host with no MoneyManager sends 0 money, and clients apply that as their own money.
        packet.money = moneyManager != null ? moneyManager.Money : 0f;
        packet.marketScore = market != null ? market.MarketScore : 0;
        packet.statistics = marketStats != null ? marketStats.MoneyStatistics : null;
        packet.time = gameTime != null ? gameTime.GetTimeData() : null;

        // With no BoxStorage, the list stays empty and is sent as an empty array.
        List<ProductAmountNetworkData> products = new List<ProductAmountNetworkData>();
        if (boxStorage != null)
        {
            List<ProductAmount> storageProducts = boxStorage.GetProducts();
            for (int i = 0; i < storageProducts.Count; i++)
            {
                products.Add(new ProductAmountNetworkData
                {
                    amount = storageProducts[i].amount,
                    productType = storageProducts[i].productType
                });
            }
        }

        packet.storageProducts = products.ToArray();
        return packet;
    }

    /// <summary>
    /// FindObjectOfType gives null when no such object exists. The field then stays null and its
    /// part is skipped.
    /// </summary>
    private void ResolveReferences()
    {
        if (moneyManager == null)
        {
            moneyManager = FindObjectOfType<MoneyManager>();
        }

        if (market == null)
        {
            market = FindObjectOfType<Market>();
        }

        if (marketStats == null)
        {
            marketStats = FindObjectOfType<MarketStats>();
        }

        if (gameTime == null)
        {
            gameTime = FindObjectOfType<GameTime>();
        }

        if (boxStorage == null)
        {
            boxStorage = FindObjectOfType<BoxStorage>();
        }
    }
}
