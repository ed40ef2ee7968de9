/*
 * Keeps dropped boxes, box storage and rack stock in step between a host and its clients over a
 * line-based text protocol. The host holds the real state. Clients send "BXC|" command lines,
 * which HandleIncomingLine parses and ExecuteCommand applies to the host's scene, and the host
 * then sends a "BXS|" snapshot of every dropped box at once. Snapshots carry only dropped boxes,
 * not storage or rack contents. A client keeps only the newest snapshot, and Update uses it to
 * spawn, move or destroy local box views keyed by network id. Initialize must run first so that
 * the host flag, storage, rack list and box prefab are resolved.
 */
using System.Collections.Generic;
using UnityEngine;

// 箱子生成、取用和货架补货的联机同步。
public class CoopLanBoxSync : MonoBehaviour
{
    [SerializeField] private GameObject boxDroppedPrefab;
    [SerializeField] private BoxStorage boxStorage;
    [SerializeField] private Transform rackParent;
    /// <summary>
    /// Minimum seconds between periodic snapshots. An executed command skips this wait through
    /// forceSendSnapshot.
    /// </summary>
    [SerializeField] private float sendIntervalSeconds = 0.25f;

    private bool isHost;
    private float sendTimer;
    /// <summary>
    /// Host-side id counter. It starts at 1 so that 0 can mean "no id yet", which BuildSnapshot
    /// checks for.
    /// </summary>
    private int nextBoxNetworkId = 1;
    /// <summary>
    /// Set after the host executes a command so that the next BuildOutgoingMessages call sends a
    /// snapshot without waiting for the timer.
    /// </summary>
    private bool forceSendSnapshot;
    /// <summary>
    /// Newest snapshot JSON a client has received but not yet applied. Update clears it.
    /// </summary>
    private string pendingSnapshotJson;
    /// <summary>
    /// Client-side box views keyed by the host's network id. ApplySnapshot uses them to reuse, move
    /// or destroy views.
    /// </summary>
    private readonly Dictionary<int, GameObject> clientBoxViews = new Dictionary<int, GameObject>();
    /// <summary>
    /// Racks in the child order of rackParent. The rackIndex of a "supplyRack" command is looked up
    /// in this list.
    /// </summary>
    private List<Rack> cachedRacks = new List<Rack>();

    public void Initialize(bool startAsHost)
    {
        isHost = startAsHost;
        if (boxStorage == null)
            boxStorage = FindObjectOfType<BoxStorage>();
        if (rackParent == null)
        {
            // With no rack parent assigned, the parent of whichever Rack is found first is taken
            // as the container of all racks.
            Rack firstRack = FindObjectOfType<Rack>();
            if (firstRack != null)
                rackParent = firstRack.transform.parent;
        }
        RebuildRackCache();
        TryFindBoxPrefab();
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        if (!isHost)
            return;

        // The timer advances one fixed step per call. With a 0.02 s step and the 0.25 s default, a
        // snapshot goes out about every 13th call.
        sendTimer += Time.fixedDeltaTime;
        if (!forceSendSnapshot && sendTimer < sendIntervalSeconds)
            return;

        sendTimer = 0f;
        forceSendSnapshot = false;
        // Each snapshot lists every live dropped box rather than changes, so a client that misses
        // one catches up on the next.
        string snapshotJson = JsonUtility.ToJson(BuildSnapshot());
        messages.Add("BXS|" + snapshotJson);
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("BXC|"))
        {
            // Only the host executes commands. Clients ignore command lines.
            if (!isHost)
                return;

            string commandJson = line.Substring("BXC|".Length);
            BoxCommandPacket command = JsonUtility.FromJson<BoxCommandPacket>(commandJson);
            if (command != null)
            {
                ExecuteCommand(command);
                forceSendSnapshot = true;
            }
            return;
        }

        if (line.StartsWith("BXS|"))
        {
            if (isHost)
                return;
            // Overwrites any snapshot not yet applied, so a client only ever applies the latest
            // state.
            pendingSnapshotJson = line.Substring("BXS|".Length);
        }
    }

    private void Update()
    {
        // Clients apply at most one snapshot per frame. The host never applies snapshots.
        if (isHost || string.IsNullOrEmpty(pendingSnapshotJson))
            return;

        string json = pendingSnapshotJson;
        pendingSnapshotJson = null;
        BoxSnapshotPacket packet = JsonUtility.FromJson<BoxSnapshotPacket>(json);
        if (packet != null)
            ApplySnapshot(packet);
    }

    /// <summary>
    /// Dispatches on the action string. An unknown action changes nothing.
    /// </summary>
    private void ExecuteCommand(BoxCommandPacket command)
    {
        if (command.action == "drop")
        {
            SpawnDroppedBox(command.productType, command.amount, new Vector2(command.x, command.y));
            return;
        }

        if (command.action == "pickup")
        {
            RemoveDroppedBox(command.networkId);
            return;
        }

        if (command.action == "takeStorage")
        {
            TakeFromStorage(command.productType, command.amount);
            return;
        }

        if (command.action == "putStorage")
        {
            boxStorage.AddProductsInStorage(new[] { new ProductAmount(command.amount, command.productType) });
            return;
        }

        if (command.action == "supplyRack")
        {
            SupplyRack(command.rackIndex, command.productType, command.amount);
        }
    }

    private void SpawnDroppedBox(ProductType type, int amount, Vector2 position)
    {
        if (boxDroppedPrefab == null)
            TryFindBoxPrefab();
        // Drops with no product type or with a zero or negative amount create nothing.
        if (boxDroppedPrefab == null || type == ProductType.None || amount <= 0)
            return;

        GameObject go = Object.Instantiate(boxDroppedPrefab, position, Quaternion.identity);
        BoxDropped box = go.GetComponent<BoxDropped>();
        if (box == null)
            return;

        box.FillNetworkBox(type, amount);
        // Ids come from an increasing counter, so each box spawned here gets a distinct id.
        box.SetNetworkId(nextBoxNetworkId++);
    }

    private void RemoveDroppedBox(int networkId)
    {
        // Includes inactive boxes. Only the first box with a matching id is destroyed, and an
        // unknown id does nothing.
        BoxDropped[] all = FindObjectsOfType<BoxDropped>(true);
        for (int i = 0; i < all.Length; i++)
        {
            BoxDropped box = all[i];
            if (box == null)
                continue;
            if (box.NetworkId != networkId)
                continue;

            Destroy(box.gameObject);
            return;
        }
    }

    private void TakeFromStorage(ProductType type, int amount)
    {
        // Takes only from the first storage entry of the matching type. That entry is removed from
        // the list once its amount is at or below zero after TakeProducts.
        if (boxStorage == null || type == ProductType.None || amount <= 0)
            return;

        List<ProductAmount> products = boxStorage.GetProducts();
        for (int i = 0; i < products.Count; i++)
        {
            if (products[i].productType != type)
                continue;

            products[i].TakeProducts(amount);
            if (products[i].amount <= 0)
                products.RemoveAt(i);
            return;
        }
    }

    private void SupplyRack(int rackIndex, ProductType type, int amount)
    {
        // Rebuilds the cache lazily if it was empty, for example when the racks did not exist yet
        // at Initialize.
        if (cachedRacks == null || cachedRacks.Count == 0)
            RebuildRackCache();
        // Indices outside the cached list and non-positive amounts are ignored.
        if (rackIndex < 0 || rackIndex >= cachedRacks.Count || amount <= 0)
            return;

        Rack rack = cachedRacks[rackIndex];
        // A rack is only refilled with the product type it already holds.
        if (rack == null || rack.RackProducts.ProductType != type)
            return;

        rack.RackProducts.AddProducts(amount);
    }

    private BoxSnapshotPacket BuildSnapshot()
    {
        BoxDropped[] all = FindObjectsOfType<BoxDropped>(true);
        List<BoxSnapshotData> boxes = new List<BoxSnapshotData>();
        for (int i = 0; i < all.Length; i++)
        {
            BoxDropped box = all[i];
            if (box == null)
                continue;
            // Empty boxes are left out, so clients destroy their views of them.
            if (box.ProductType == ProductType.None || box.Amount <= 0)
                continue;

            // A box still at id 0 gets the next id here, so every listed box has a non-zero id
            // that stays the same across snapshots.
            if (box.NetworkId == 0)
                box.SetNetworkId(nextBoxNetworkId++);

            boxes.Add(new BoxSnapshotData
            {
                networkId = box.NetworkId,
                productType = box.ProductType,
                amount = box.Amount,
                x = box.transform.position.x,
                y = box.transform.position.y
            });
        }

        return new BoxSnapshotPacket { droppedBoxes = boxes.ToArray() };
    }

    /// <summary>
    /// Reconciles the client's views with the snapshot. It creates views for unknown ids, moves
    /// every listed view to its reported position, and destroys views whose ids are absent.
    /// </summary>
    private void ApplySnapshot(BoxSnapshotPacket packet)
    {
        HashSet<int> live = new HashSet<int>();
        if (packet.droppedBoxes != null)
        {
            for (int i = 0; i < packet.droppedBoxes.Length; i++)
            {
                BoxSnapshotData d = packet.droppedBoxes[i];
                if (d == null)
                    continue;

                live.Add(d.networkId);
                GameObject view;
                // The null test also catches views whose GameObject has already been destroyed, so
                // those are respawned.
                if (!clientBoxViews.TryGetValue(d.networkId, out view) || view == null)
                {
                    view = SpawnClientBoxView(d);
                    if (view != null)
                        clientBoxViews[d.networkId] = view;
                }

                if (view != null)
                {
                    // Positions are set directly each snapshot, with no interpolation.
                    view.transform.position = new Vector2(d.x, d.y);
                }
            }
        }

        // Removal is deferred to a second list because the dictionary cannot be changed while it
        // is being enumerated.
        List<int> toRemove = new List<int>();
        foreach (KeyValuePair<int, GameObject> kv in clientBoxViews)
        {
            if (live.Contains(kv.Key))
                continue;
            if (kv.Value != null)
                Destroy(kv.Value);
            toRemove.Add(kv.Key);
        }
        for (int i = 0; i < toRemove.Count; i++)
            clientBoxViews.Remove(toRemove[i]);
    }

    private GameObject SpawnClientBoxView(BoxSnapshotData snapshot)
    {
        if (boxDroppedPrefab == null)
            TryFindBoxPrefab();
        if (boxDroppedPrefab == null)
            return null;

        // The client view is built from the same prefab the host uses, then given the host's id
        // and contents.
        GameObject go = Object.Instantiate(boxDroppedPrefab, new Vector2(snapshot.x, snapshot.y), Quaternion.identity);
        BoxDropped box = go.GetComponent<BoxDropped>();
        if (box != null)
        {
            box.SetNetworkId(snapshot.networkId);
            box.FillNetworkBox(snapshot.productType, snapshot.amount);
        }
        return go;
    }

    private void TryFindBoxPrefab()
    {
        if (boxDroppedPrefab != null)
            return;

        // Uses the Inventory singleton if set, otherwise searches the scene. It takes the prefab
        // of the first ItemBoxSO in the item database that has one.
        Inventory inv = Inventory.instance != null ? Inventory.instance : FindObjectOfType<Inventory>();
        if (inv == null || inv.database == null || inv.database.items == null)
            return;

        for (int i = 0; i < inv.database.items.Count; i++)
        {
            ItemSO item = inv.database.items[i];
            ItemBoxSO boxItem = item as ItemBoxSO;
            if (boxItem == null || boxItem.Prefab == null)
                continue;
            boxDroppedPrefab = boxItem.Prefab;
            return;
        }
    }

    private void RebuildRackCache()
    {
        cachedRacks.Clear();
        if (rackParent == null)
            return;

        int count = rackParent.childCount;
        // Only direct children carrying a Rack component are cached. Other children are skipped
        // without shifting the indices of later racks.
        for (int i = 0; i < count; i++)
        {
            Rack rack = rackParent.GetChild(i).GetComponent<Rack>();
            if (rack == null)
                continue;
            cachedRacks.Add(rack);
        }
    }
}
