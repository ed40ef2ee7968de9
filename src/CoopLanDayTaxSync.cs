/*
 * Keeps tax amounts and the tax day the same on host and clients. Snapshots go out every half
 * second by default, and immediately after Initialize or any executed command. A client applies
 * only the newest snapshot it has received. Scene references are looked up again before each
 * command or snapshot, so objects that appear after Initialize are still found.
 */
using System.Collections.Generic;
using UnityEngine;

// 税收/日期：主机广播快照，客户端反序列化应用。
// 缴纳税收和开始新一天走命令（"DTC|"），客户端发→主机执行→广播。
public class CoopLanDayTaxSync : MonoBehaviour
{
    [SerializeField] private TaxContainer taxContainer;
    [SerializeField] private TaxManager taxManager;
    [SerializeField] private GameTime gameTime;
    [SerializeField] private BuyerSpawner buyerSpawner;
    [SerializeField] private DirtSpawner dirtSpawner;
    [SerializeField] private float sendIntervalSeconds = 0.5f;

    private bool isHost;
    private float sendTimer;
    private bool forceSendSnapshot;
    private string pendingSnapshotJson;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        ResolveReferences();
        forceSendSnapshot = true; // 开场强制发一次快照让客户端与主机对齐
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost)
            return;
        // The host sends nothing until both tax objects are found.
        if (taxContainer == null || taxManager == null)
            return;

        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
            return;

        sendTimer = 0f;
        forceSendSnapshot = false;
        string json = JsonUtility.ToJson(BuildSnapshot());
        messages.Add("DTS|" + json);
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("DTC|"))
        {
            if (!isHost)
                return;
            DayTaxCommandPacket cmd = JsonUtility.FromJson<DayTaxCommandPacket>(line.Substring("DTC|".Length));
            if (cmd != null)
                ExecuteCommand(cmd);
            return;
        }

        if (line.StartsWith("DTS|"))
        {
            if (isHost)
                return;
            pendingSnapshotJson = line.Substring("DTS|".Length);
        }
    }

    private void Update()
    {
        if (isHost || string.IsNullOrEmpty(pendingSnapshotJson))
            return;

        string json = pendingSnapshotJson;
        pendingSnapshotJson = null;
        DayTaxSnapshotPacket packet = JsonUtility.FromJson<DayTaxSnapshotPacket>(json);
        if (packet == null)
            return;

        // Looks references up again in case the tax objects appeared after Initialize.
        ResolveReferences();
        if (taxContainer != null)
            taxContainer.ApplyNetworkTaxes(packet.taxes);
        if (taxManager != null)
            taxManager.ApplyNetworkTaxDay(packet.taxDay);
    }

    private void ExecuteCommand(DayTaxCommandPacket command)
    {
        ResolveReferences();
        // Without a TaxManager, "payTax" does nothing.
        if (command.action == "payTax" && taxManager != null)
        {
            taxManager.ExecutePayTax(command.taxType);
            forceSendSnapshot = true;
            return;
        }

        if (command.action == "startNewDay")
        {
            // A new day is refused while the day is still running or buyers remain in the market.
            // A missing GameTime or BuyerSpawner skips its check instead of blocking.
            if (gameTime != null && !gameTime.isDayEnded)
                return;
            if (buyerSpawner != null && buyerSpawner.IsBuyersInMarket())
                return;
            // The tax day advances first, then the clock starts the new day, then buyer and dirt
            // spawning restart.
            if (taxManager != null)
                taxManager.ExecuteAddTaxDay();
            if (gameTime != null)
                gameTime.ExecuteStartNewDay();
            if (buyerSpawner != null)
                buyerSpawner.StartSpawning();
            if (dirtSpawner != null)
                dirtSpawner.StartSpawning();
            forceSendSnapshot = true;
        }
    }

    private DayTaxSnapshotPacket BuildSnapshot()
    {
        DayTaxSnapshotPacket packet = new DayTaxSnapshotPacket();
        // Missing objects give a tax day of 0 and an empty tax array instead of null.
        packet.taxDay = taxManager != null ? taxManager.TaxDay : 0;
        packet.taxes = taxContainer != null ? taxContainer.GetNetworkTaxes() : new TaxNetworkData[0];
        return packet;
    }

    private void ResolveReferences()
    {
        if (taxContainer == null)
            taxContainer = FindObjectOfType<TaxContainer>();
        if (taxManager == null)
            taxManager = FindObjectOfType<TaxManager>();
        if (gameTime == null)
            gameTime = FindObjectOfType<GameTime>();
        if (buyerSpawner == null)
            buyerSpawner = FindObjectOfType<BuyerSpawner>();
        if (dirtSpawner == null)
            dirtSpawner = FindObjectOfType<DirtSpawner>();
    }
}
