/*
 * Shares the host's conveyor and cashier state with clients. The host sends a "CS|" snapshot built
 * by Conveer on an interval, or at once after an accepted command. It applies "CC|" commands to
 * claim or release the cashier and to check a product for a player allowed to use the cashier.
 * Clients apply the latest snapshot in Update, but while a local conveyor interaction is active
 * only resets, loading states and snapshots still awaiting products get through. At start a client
 * switches every conveyor product into network visual mode.
 */
using System.Collections.Generic;
using UnityEngine;

// 传送带同步只负责结算后的视觉和 owner。
public class CoopLanConveyorSync : MonoBehaviour
{
    [SerializeField] private bool syncConveyor = true;
    [SerializeField] private Conveer conveer;
    [SerializeField] private CashierJobObject[] cashierObjectsToDisableOnClient;
    [SerializeField] private float sendIntervalSeconds = 0.1f;

    private bool isHost;
    private string pendingPacketJson;
    private float sendTimer;
    private bool forceSendSnapshot;

    public void Initialize(bool startAsHost)
    {
        // Syncing is turned on here regardless of the inspector value.
        syncConveyor = true;
        isHost = startAsHost;
        if (conveer == null)
            conveer = FindObjectOfType<Conveer>();
        if (!isHost && syncConveyor)
            SetClientCashierMode();
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!syncConveyor)
            return;
        if (!isHost || conveer == null)
            return;

        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
            return;

        sendTimer = 0f;
        forceSendSnapshot = false;
        ConveyorSnapshotPacket packet = new ConveyorSnapshotPacket();
        packet.snapshot = conveer.BuildNetworkSnapshot();
        messages.Add("CS|" + JsonUtility.ToJson(packet));
    }

    public void HandleIncomingLine(string line)
    {
        if (!syncConveyor)
            return;
        // Without a Conveer, host and client both ignore every conveyor line.
        if (conveer == null)
            return;

        if (line.StartsWith("CS|"))
        {
            if (isHost)
                return;
            pendingPacketJson = line.Substring("CS|".Length);
            return;
        }

        if (line.StartsWith("CC|"))
        {
            if (!isHost)
                return;

            ConveyorCommandPacket command = JsonUtility.FromJson<ConveyorCommandPacket>(line.Substring("CC|".Length));
            if (command == null)
                return;

            if (command.action == "enterCashier")
            {
                conveer.SetCashierOwner(command.playerId);
                forceSendSnapshot = true;
                return;
            }
            if (command.action == "leaveCashier")
            {
                conveer.ClearCashierOwner(command.playerId);
                forceSendSnapshot = true;
                return;
            }
            if (command.action == "check")
            {
                // A check refused by CanPlayerUseCashier does nothing and forces no snapshot.
                if (conveer.CanPlayerUseCashier(command.playerId))
                {
                    conveer.CheckProduct();
                    forceSendSnapshot = true;
                }
            }
        }
    }

    private void Update()
    {
        if (!syncConveyor)
            return;
        if (isHost || conveer == null || string.IsNullOrEmpty(pendingPacketJson))
            return;

        string json = pendingPacketJson;
        pendingPacketJson = null;
        ConveyorSnapshotPacket packet = JsonUtility.FromJson<ConveyorSnapshotPacket>(json);
        if (packet == null || packet.snapshot == null)
            return;

        // 本地玩家持有键盘交互期间，不能把整个 conveyor 快照原样覆盖回去。
        if (conveer.IsLocalConveyorInteractionActive() && !ShouldApplyDuringLocalInteraction(packet.snapshot))
            return;

        conveer.ApplyNetworkSnapshot(packet.snapshot);
    }

    private bool IsAuthoritativeReset(ConveyorSnapshot snapshot)
    {
        int count = snapshot.products != null ? snapshot.products.Length : 0;
        return count == 0 && !snapshot.codePanelActive && !snapshot.isCodeChecking;
    }

    /// <summary>
    /// For example, a snapshot expecting 5 products that holds only 3 is still applied during a
    /// local interaction.
    /// </summary>
    private bool ShouldApplyDuringLocalInteraction(ConveyorSnapshot snapshot)
    {
        if (IsAuthoritativeReset(snapshot))
            return true;

        int productCount = snapshot.products != null ? snapshot.products.Length : 0;
        if (snapshot.isProductsLoading)
            return true;
        if (snapshot.expectedProductsInConveer > productCount)
            return true;

        return false;
    }

    private void SetClientCashierMode()
    {
        if (conveer != null)
        {
            // Includes inactive children.
            ProductInConveer[] products = conveer.GetComponentsInChildren<ProductInConveer>(true);
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i] != null)
                    products[i].SetNetworkVisualMode(true);
            }
        }
    }
}
