/*
 * Plain data classes that are sent as JsonUtility JSON after a short text prefix. Commands go from
 * client to host, and snapshots go from host to clients. The public field names are the JSON keys,
 * so renaming one makes peers running different builds stop filling that field.
 */
using System;
using MainDataStructures;

/// <summary>
/// The action names the box operation. The other fields carry its arguments: box id, product,
/// amount, world x/y and rack index.
/// </summary>
[Serializable]
public class BoxCommandPacket
{
    public string action;
    public int networkId;
    public ProductType productType;
    public int amount;
    public float x;
    public float y;
    public int rackIndex;
}

[Serializable]
public class BoxSnapshotPacket
{
    public BoxSnapshotData[] droppedBoxes;
}

[Serializable]
public class BoxSnapshotData
{
    public int networkId;
    public ProductType productType;
    public int amount;
    public float x;
    public float y;
}

[Serializable]
public class BuyerNetworkSnapshotPacket
{
    public BuyerNetworkSnapshot[] buyers;
}

/// <summary>
/// One buyer's state: its id, the prefab it uses, position, facing and animator values, route
/// flags, queue position and mental level.
/// </summary>
[Serializable]
public class BuyerNetworkSnapshot
{
    public int networkId;
    public int prefabId;
    public bool isTutorial;
    public float x;
    public float y;
    public bool flipX;
    public float animHorizontal;
    public float animVertical;
    public float animMagnitude;
    public bool goToCashbox;
    public bool goToExit;
    public bool inQueue;
    public bool inProcess;
    public bool isAddProductsInConveer;
    public int queueInConveerId;
    public int mentalLevel;
}

[Serializable]
public class ConveyorSnapshotPacket
{
    public ConveyorSnapshot snapshot;
}

/// <summary>
/// Colour is stored as four floats and local position as three, so each value is a plain JSON
/// number.
/// </summary>
[Serializable]
public class ConveyorSnapshot
{
    public bool codePanelActive;
    public float codeColorR;
    public float codeColorG;
    public float codeColorB;
    public float codeColorA;
    public float codeLocalX;
    public float codeLocalY;
    public float codeLocalZ;
    public bool isCodeChecking;
    public int productsInConveer;
    public int expectedProductsInConveer;
    public int checkedProducts;
    public int saleEffectCounter;
    public int activeCashierPlayerId;
    public bool isProductsLoading;
    public ConveyorProductSnapshot[] products;
}

[Serializable]
public class ConveyorProductSnapshot
{
    public string productName;
    public float x;
    public float y;
    public float z;
    public float rotZ;
    public float colorR;
    public float colorG;
    public float colorB;
    public float colorA;
    public float imageAlpha;
}

/// <summary>
/// CashierJobObject sends this under "CC|" with action "enterCashier" or "leaveCashier" and the
/// local player id.
/// </summary>
[Serializable]
public class ConveyorCommandPacket
{
    public string action;
    public int playerId;
}

[Serializable]
public class DayTaxCommandPacket
{
    public string action;
    public int taxType;
}

[Serializable]
public class DayTaxSnapshotPacket
{
    public int taxDay;
    public TaxNetworkData[] taxes;
}

/// <summary>
/// One tax, given as a name and a value.
/// </summary>
[Serializable]
public class TaxNetworkData
{
    public string taxName;
    public float taxValue;
}

[Serializable]
public class DirtCommandPacket
{
    public int spawnIndex;
    public bool playWashEffect;
}

[Serializable]
public class DirtSnapshotPacket
{
    public DirtSnapshotData[] dirts;
}

[Serializable]
public class DirtSnapshotData
{
    public bool spawned;
    public int spriteIndex;
    public bool washEffectActive;
}

/// <summary>
/// CoopLanRackSync runs "buy" or "upgrade" on the rack at rackIndex, counted in child order under
/// the rack parent.
/// </summary>
[Serializable]
public class RackCommandPacket
{
    public string action;
    public int rackIndex;
}

[Serializable]
public class RackSnapshotPacket
{
    public RackData[] racks;
}

/// <summary>
/// Built by CoopLanWorldStateSync. `storageProducts` is an empty array, not null, when there is no
/// storage.
/// </summary>
[Serializable]
public class WorldStatePacket
{
    public float money;
    public int marketScore;
    public MoneyStatistics statistics;
    public TimeData time;
    public ProductAmountNetworkData[] storageProducts;
}

/// <summary>
/// Position, sprite flip and the animator's Horizontal, Vertical and Magnitude floats for one
/// player, sent as "PI|".
/// </summary>
[Serializable]
public class PlayerNetworkPacket
{
    public int playerId;
    public float x;
    public float y;
    public bool flipX;
    public float horizontal;
    public float vertical;
    public float magnitude;
}

/// <summary>
/// Sent by the host as "OS|". secondsToDelivery goes to OrderManager and truckBoxes to
/// Truck.SetBoxes.
/// </summary>
[Serializable]
public class OrderSnapshotPacket
{
    public OrderData[] orders;
    public int secondsToDelivery;
    public BoxInfo[] truckBoxes;
}

/// <summary>
/// The action is "order" (productType used) or "unload" (productType ignored).
/// </summary>
[Serializable]
public class OrderCommandPacket
{
    public string action;
    public ProductType productType;
}

namespace MainDataStructures
{
    /// <summary>
    /// A network copy of one storage entry: an amount and a product type.
    /// </summary>
    [Serializable]
    public class ProductAmountNetworkData
    {
        public int amount;
        public ProductType productType;
    }
}
