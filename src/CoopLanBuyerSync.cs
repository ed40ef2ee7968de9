/*
 * Mirrors the host's customer AI onto clients. The host reads each spawned buyer's position,
 * sprite flip, animator floats, walk flags, queue id and mental level into a "BS|" JSON line on a
 * fixed interval, giving each buyer a network id the first time it is seen. A client turns its own
 * spawner off, keeps only the newest line, and in Update spawns missing buyers through
 * BuyerSpawner, updates existing ones and destroys any the host no longer lists. When
 * clientVisualOnlyBuyers is on, client buyers glide every frame toward the last received position
 * instead of jumping to it.
 */
using System.Collections.Generic;
using UnityEngine;

// 顾客快照联机同步：主机权威买家 AI，客户端反序列化视图后 MoveTowards 跟随。
// 每位买家独立携带 networkId + prefabId + isTutorial，允许客户端按需克隆预制体。
public class CoopLanBuyerSync : MonoBehaviour
{
    [SerializeField] private float sendIntervalSeconds = 0.1f;
    [SerializeField] private float smoothSpeed = 9f;
    /// <summary>
    /// Distance beyond which a client buyer is placed on its target at once instead of being moved
    /// smoothly.
    /// </summary>
    [SerializeField] private float snapDistance = 6.5f;
    /// <summary>
    /// Enables target-following movement, sprite flip and animator updates for client buyers. It is
    /// also passed to SpawnNetworkBuyer when a view is created.
    /// </summary>
    [SerializeField] private bool clientVisualOnlyBuyers = true;

    private bool isHost;
    private BuyerSpawner buyerSpawner;
    private readonly Dictionary<int, BuyerViewState> clientBuyerViews = new Dictionary<int, BuyerViewState>();
    private string pendingPacketJson;
    private float sendTimer;
    private int nextNetworkBuyerId = 1;

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        buyerSpawner = FindObjectOfType<BuyerSpawner>();
        if (!isHost)
        {
            // Client is a receiver only for buyer AI simulation.
            if (buyerSpawner != null)
            {
                buyerSpawner.SetSpawningEnabled(false);
                // Removes any buyers the spawner already holds before host snapshots start
                // arriving.
                buyerSpawner.ClearAllBuyers();
            }
        }
    }

    public void OnDisconnected()
    {
        // Only clients own views here, so only they need to clean up.
        if (!isHost)
            ClearClientBuyerViews();
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost)
            return;

        // Unlike box sync, nothing forces an early send. With a 0.02 s fixed step and the 0.1 s
        // default, this is about every fifth call.
        sendTimer += Time.fixedDeltaTime;
        if (sendTimer < sendIntervalSeconds)
            return;

        sendTimer = 0f;
        string snapshotJson = BuildBuyerSnapshotJson();
        // The snapshot is null when no spawner exists, and then nothing is sent.
        if (!string.IsNullOrEmpty(snapshotJson))
            messages.Add("BS|" + snapshotJson);
    }

    public void HandleIncomingLine(string line)
    {
        if (isHost)
            return;
        if (!line.StartsWith("BS|"))
            return;

        pendingPacketJson = line.Substring("BS|".Length);
    }

    private void Update()
    {
        // Smoothing runs every frame, whether or not a new snapshot arrived.
        if (!isHost && clientVisualOnlyBuyers)
            SmoothBuyerMovement();

        if (isHost || string.IsNullOrEmpty(pendingPacketJson))
            return;

        string json = pendingPacketJson;
        pendingPacketJson = null;
        ApplyBuyerSnapshot(json);
    }

    /// <summary>
    /// Buyers missing any of the four components are left out of the snapshot, so a client destroys
    /// their views.
    /// </summary>
    private string BuildBuyerSnapshotJson()
    {
        if (buyerSpawner == null)
            buyerSpawner = FindObjectOfType<BuyerSpawner>();
        if (buyerSpawner == null || buyerSpawner.Buyers == null)
            return null;

        List<BuyerNetworkSnapshot> snapshot = new List<BuyerNetworkSnapshot>();
        for (int i = 0; i < buyerSpawner.Buyers.Count; i++)
        {
            GameObject buyerGo = buyerSpawner.Buyers[i];
            if (buyerGo == null)
                continue;

            buyer buyerComp = buyerGo.GetComponent<buyer>();
            Animator anim = buyerGo.GetComponent<Animator>();
            SpriteRenderer sr = buyerGo.GetComponent<SpriteRenderer>();
            BuyerWalk walk = buyerGo.GetComponent<BuyerWalk>();
            if (buyerComp == null || anim == null || sr == null || walk == null)
                continue;

            // Ids are assigned lazily from 1 upward, so 0 keeps meaning "no id yet".
            if (buyerComp.NetworkId == 0)
            {
                buyerComp.SetNetworkId(nextNetworkBuyerId);
                nextNetworkBuyerId++;
            }

            BuyerNetworkSnapshot b = new BuyerNetworkSnapshot();
            b.networkId = buyerComp.NetworkId;
            b.prefabId = buyerComp.BuyerPrefabID;
            b.isTutorial = buyerComp.IsTutorialBuyer;
            b.x = buyerGo.transform.position.x;
            b.y = buyerGo.transform.position.y;
            b.flipX = sr.flipX;
            // These animator parameter names must match the ones ApplyBuyerSnapshot sets on client
            // views.
            b.animHorizontal = anim.GetFloat("Horizontal");
            b.animVertical = anim.GetFloat("Vertical");
            b.animMagnitude = anim.GetFloat("Magnitude");
            b.goToCashbox = walk.goToCashbox;
            b.goToExit = walk.goToExit;
            b.inQueue = walk.InQueue;
            b.inProcess = walk.inProcess;
            b.isAddProductsInConveer = buyerComp.isAddProductsInConveer;
            b.queueInConveerId = buyerComp.queueInConveerID;
            b.mentalLevel = buyerComp.MentalLevel;
            snapshot.Add(b);
        }

        BuyerNetworkSnapshotPacket packet = new BuyerNetworkSnapshotPacket();
        packet.buyers = snapshot.ToArray();
        return JsonUtility.ToJson(packet);
    }

    private void ApplyBuyerSnapshot(string packetJson)
    {
        if (buyerSpawner == null)
            buyerSpawner = FindObjectOfType<BuyerSpawner>();
        if (buyerSpawner == null)
            return;

        BuyerNetworkSnapshotPacket packet = JsonUtility.FromJson<BuyerNetworkSnapshotPacket>(packetJson);
        if (packet == null || packet.buyers == null)
            return;

        HashSet<int> liveIds = new HashSet<int>();
        for (int i = 0; i < packet.buyers.Length; i++)
        {
            BuyerNetworkSnapshot b = packet.buyers[i];
            if (b == null)
                continue;

            liveIds.Add(b.networkId);

            BuyerViewState state;
            // Spawns a new view when the id is unknown or its view was destroyed. The view starts
            // at the reported position with that position as its target.
            if (!clientBuyerViews.TryGetValue(b.networkId, out state) || state == null || state.view == null)
            {
                GameObject newView = buyerSpawner.SpawnNetworkBuyer(b.prefabId, b.isTutorial, new Vector2(b.x, b.y), clientVisualOnlyBuyers);
                buyer clientBuyer = newView.GetComponent<buyer>();
                if (clientBuyer != null)
                    clientBuyer.SetNetworkId(b.networkId);
                state = new BuyerViewState
                {
                    view = newView,
                    targetPosition = new Vector2(b.x, b.y),
                    hasTarget = true
                };
                clientBuyerViews[b.networkId] = state;
            }

            GameObject view = state.view;
            if (view == null)
                continue;

            // Only the target is updated here, and SmoothBuyerMovement does the moving. For
            // example, a view at (0,0) with target (7,0) is 7 away, more than 6.5, so it jumps;
            // with target (3,0) it glides.
            if (clientVisualOnlyBuyers)
            {
                Vector2 targetPos = new Vector2(b.x, b.y);
                state.targetPosition = targetPos;
                state.hasTarget = true;
                // If drift is too large, clamp quickly to remove rubber-band look.
                if (Vector2.Distance(view.transform.position, targetPos) > snapDistance)
                    view.transform.position = targetPos;
            }
            if (clientVisualOnlyBuyers)
            {
                SpriteRenderer sr = view.GetComponent<SpriteRenderer>();
                if (sr != null)
                    sr.flipX = b.flipX;

                Animator anim = view.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.SetFloat("Horizontal", b.animHorizontal);
                    anim.SetFloat("Vertical", b.animVertical);
                    anim.SetFloat("Magnitude", b.animMagnitude);
                }
            }

            // Queue id and mental state are applied in both modes.
            buyer viewBuyer = view.GetComponent<buyer>();
            if (viewBuyer != null)
            {
                viewBuyer.SetQueueId(b.queueInConveerId);
                viewBuyer.ApplyNetworkMentalState(b.mentalLevel, b.queueInConveerId != 999);
            }
        }

        // Buyers absent from this snapshot have left on the host, so their views are destroyed and
        // their entries dropped after the loop.
        List<int> stale = new List<int>();
        foreach (KeyValuePair<int, BuyerViewState> kv in clientBuyerViews)
        {
            if (liveIds.Contains(kv.Key))
                continue;
            if (kv.Value != null && kv.Value.view != null)
                Destroy(kv.Value.view);
            stale.Add(kv.Key);
        }
        for (int i = 0; i < stale.Count; i++)
            clientBuyerViews.Remove(stale[i]);
    }

    private void ClearClientBuyerViews()
    {
        foreach (KeyValuePair<int, BuyerViewState> kv in clientBuyerViews)
        {
            if (kv.Value != null && kv.Value.view != null)
                Destroy(kv.Value.view);
        }
        clientBuyerViews.Clear();
    }

    private void SmoothBuyerMovement()
    {
        // At 9 units per second and 60 fps, a view moves about 0.15 units per frame. MoveTowards
        // stops exactly on the target without passing it.
        float step = smoothSpeed * Time.deltaTime;
        foreach (KeyValuePair<int, BuyerViewState> kv in clientBuyerViews)
        {
            BuyerViewState state = kv.Value;
            if (state == null || state.view == null || !state.hasTarget)
                continue;

            // Local smoothing reduces visible jitter when sending interval is light.
            Vector2 cur = state.view.transform.position;
            state.view.transform.position = Vector2.MoveTowards(cur, state.targetPosition, step);
        }
    }

    /// <summary>
    /// Per-buyer client state: the spawned view and the position it is moving toward.
    /// </summary>
    private class BuyerViewState
    {
        public GameObject view;
        public Vector2 targetPosition;
        public bool hasTarget;
    }
}
