/*
 * Keeps racks in step, matching them by child index under rackParent. Host and client scenes must
 * therefore list racks in the same order. The host sends an "RS|" snapshot of every rack each
 * interval, or at once after Initialize, an "RSQ|" request or an applied "RC|" buy/upgrade
 * command. A client sends one "RSQ|" on its first build. It applies the newest stored snapshot in
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoopLanRackSync : MonoBehaviour
{
    [SerializeField] private Transform rackParent;
    [SerializeField] private float sendIntervalSeconds = 0.5f;

    private bool isHost;
    private float sendTimer;
    private bool forceSendSnapshot;
    private bool snapshotRequested;
    private string pendingSnapshotJson;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        if (rackParent == null)
        {
            // When no parent is assigned, the parent of the first Rack found is used. If no Rack
            // exists, rackParent stays null and syncing does nothing.
            Rack firstRack = FindObjectOfType<Rack>();
            if (firstRack != null)
            {
                rackParent = firstRack.transform.parent;
            }
        }

        forceSendSnapshot = true;
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost)
        {
            if (!snapshotRequested)
            {
                // snapshotRequested is never reset, so a client asks only once in this component's
                // lifetime.
                snapshotRequested = true;
                messages.Add("RSQ|");
            }

            return;
        }

        if (rackParent == null)
        {
            return;
        }

        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
        {
            return;
        }

        sendTimer = 0f;
        forceSendSnapshot = false;
        messages.Add("RS|" + JsonUtility.ToJson(BuildSnapshot()));
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("RSQ|"))
        {
            if (isHost)
            {
                forceSendSnapshot = true;
            }

            return;
        }

        if (line.StartsWith("RC|"))
        {
            if (!isHost)
            {
                return;
            }

            RackCommandPacket command = JsonUtility.FromJson<RackCommandPacket>(line.Substring("RC|".Length));
            if (command != null)
            {
                ExecuteCommand(command);
                forceSendSnapshot = true;
            }

            return;
        }

        if (!line.StartsWith("RS|") || isHost)
        {
            return;
        }

        pendingSnapshotJson = line.Substring("RS|".Length);
    }

    private void Update()
    {
        if (isHost || string.IsNullOrEmpty(pendingSnapshotJson) || rackParent == null)
        {
            return;
        }

        string snapshotJson = pendingSnapshotJson;
        pendingSnapshotJson = null;
        RackSnapshotPacket packet = JsonUtility.FromJson<RackSnapshotPacket>(snapshotJson);
        if (packet == null || packet.racks == null)
        {
            return;
        }

        // Only racks present on both sides are updated. For example, a 5-rack snapshot on a 4-rack
        // parent updates 4 racks.
        int count = Mathf.Min(packet.racks.Length, rackParent.childCount);
        for (int i = 0; i < count; i++)
        {
            Rack rack = rackParent.GetChild(i).GetComponent<Rack>();
            RackData data = packet.racks[i];
            rack.RackUpgradeing.ApplyNetworkState(data.isBuyed, data.level);
            // Products are applied only to racks that are bought.
            if (data.isBuyed)
            {
                rack.RackProducts.ApplyNetworkProducts(data.productsInRack);
            }
        }
    }

    private void ExecuteCommand(RackCommandPacket command)
    {
        // An index outside 0..childCount-1 is ignored.
        if (rackParent == null || command.rackIndex < 0 || command.rackIndex >= rackParent.childCount)
        {
            return;
        }

        Rack rack = rackParent.GetChild(command.rackIndex).GetComponent<Rack>();
        if (command.action == "buy")
        {
            rack.RackUpgradeing.BuyRack();
            return;
        }

        if (command.action == "upgrade")
        {
            rack.RackUpgradeing.UpgradeRackLevel();
        }
    }

    private RackSnapshotPacket BuildSnapshot()
    {
        // One RackData is built per child, in child order, and each child is expected to carry a
        // Rack.
        RackData[] racks = new RackData[rackParent.childCount];
        for (int i = 0; i < racks.Length; i++)
        {
            racks[i] = new RackData(rackParent.GetChild(i).GetComponent<Rack>());
        }

        return new RackSnapshotPacket { racks = racks };
    }
}
