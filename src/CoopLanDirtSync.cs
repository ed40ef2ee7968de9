/*
 * The host sends dirt snapshots and clients apply them. On the host, each BuildOutgoingMessages
 * call adds fixed-step time and emits a DS| snapshot from the DirtSpawner once the interval has
 * passed. A DC| command from a client runs a wash or wash effect and forces an immediate snapshot.
 * Clients only store the newest DS| payload when a line arrives, and deserialize and apply it in
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoopLanDirtSync : MonoBehaviour
{
    [SerializeField] private DirtSpawner dirtSpawner;
    /// <summary>
    /// This interval is measured in fixed-step time. With a 0.02 s fixed step and the default 0.5,
    /// a snapshot goes out about every 25th call, or sooner when forceSendSnapshot is set.
    /// </summary>
    [SerializeField] private float sendIntervalSeconds = 0.5f;

    private bool isHost;
    private float sendTimer;
    private bool forceSendSnapshot;
    /// <summary>
    /// Holds only the newest snapshot payload. A later DS line overwrites one not yet applied, so
    /// Update deserializes at most one per frame.
    /// </summary>
    private string pendingSnapshotJson;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        if (dirtSpawner == null)
        {
            dirtSpawner = FindObjectOfType<DirtSpawner>();
        }

        // Makes the first host call send a snapshot without waiting for the interval.
        forceSendSnapshot = true;
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost || dirtSpawner == null)
        {
            return;
        }

        // Only the host adds time here. Clients return above, so their timer stays at zero.
        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
        {
            return;
        }

        sendTimer = 0f;
        forceSendSnapshot = false;

        DirtSnapshotPacket packet = new DirtSnapshotPacket
        {
            dirts = dirtSpawner.GetNetworkDirts()
        };

        messages.Add("DS|" + JsonUtility.ToJson(packet));
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("DC|"))
        {
            if (!isHost)
            {
                return;
            }

            // The prefix is stripped before parsing. If the result is null or there is no spawner,
            // the command is skipped and no snapshot is forced.
            DirtCommandPacket command = JsonUtility.FromJson<DirtCommandPacket>(line.Substring("DC|".Length));
            if (command != null && dirtSpawner != null)
            {
                if (command.playWashEffect)
                {
                    dirtSpawner.PlayNetworkWashEffect(command.spawnIndex);
                }
                else
                {
                    dirtSpawner.ExecuteNetworkWash(command.spawnIndex);
                }
                // Pushes the changed state to clients on the next call instead of after the rest
                // of the interval.
                forceSendSnapshot = true;
            }

            return;
        }

        // Clients accept snapshots only, and a host ignores DS lines.
        if (!line.StartsWith("DS|") || isHost)
        {
            return;
        }

        pendingSnapshotJson = line.Substring("DS|".Length);
    }

    private void Update()
    {
        if (isHost || string.IsNullOrEmpty(pendingSnapshotJson))
        {
            return;
        }

        string snapshotJson = pendingSnapshotJson;
        pendingSnapshotJson = null;
        DirtSnapshotPacket packet = JsonUtility.FromJson<DirtSnapshotPacket>(snapshotJson);
        if (packet == null)
        {
            return;
        }

        if (dirtSpawner == null)
        {
            dirtSpawner = FindObjectOfType<DirtSpawner>();
        }

        if (dirtSpawner != null)
        {
            dirtSpawner.ApplyNetworkDirts(packet.dirts);
        }
    }
}
