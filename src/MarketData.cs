/*
 * Captures the shop's runtime state as plain serializable data for saving. MarketData's
 * constructor reads live managers and scene objects once and fans out into the smaller data
 * classes below, each of which copies only the fields it needs from one game component in its own
 * constructor. Arrays are filled by index so that order matches the source: rack entries follow
 * the rack parent's child order, and buyers follow the spawner's list. Nothing here restores
 * state; loaders such as RackDataLoader read these fields back by the same indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MarketData
{
    public float playerMoney;
    public RackData[] racksData;
    public BuyerData[] buyersData;
    public BoxStorageData boxStorageData;
    public OrderManagerData orderManagerData;
    public DirtData dirtData;
    public StatisticData statisticData;
    public TimeData timeData;
    public TaxesData taxesData;

    /// <summary>
    /// Builds the whole market snapshot at save time; every argument is dereferenced and must be
    /// non-null except truckBoxes, which OrderManagerData accepts as null.
    /// </summary>
    public MarketData(MoneyManager moneyManager, Transform rackParent, List<GameObject> Buyers,
        List<ProductAmount> BoxStorage, List<Order> orders, BoxInfo[] truckBoxes, int SecondsToDelivery,
        DirtSpawn[] dirtSpawns, GameTime gametime, MarketStats marketStats, TaxContainer taxContainer, TaxManager taxManager)
    {
        playerMoney = moneyManager.Money;

        // One entry per direct child of rackParent, in child order; each child needs a Rack
        // component, and RackDataLoader later reads entry i back into child i.
        racksData = new RackData[rackParent.childCount];
        for (int i = 0; i < rackParent.childCount; i++)
        {
            racksData[i] = new RackData(rackParent.GetChild(i).GetComponent<Rack>());
        }

        // Buyers are saved in list order; an empty list gives an empty array, not null.
        buyersData = new BuyerData[Buyers.Count];
        for (int i = 0; i < buyersData.Length; i++)
        {
            buyersData[i] = new BuyerData(Buyers[i]);
        }

        boxStorageData = new BoxStorageData(BoxStorage);

        orderManagerData = new OrderManagerData(orders, truckBoxes, SecondsToDelivery);

        dirtData = new DirtData(dirtSpawns);

        statisticData = new StatisticData(marketStats);

        // Time is taken as a ready-made TimeData from GameTime rather than built here.
        timeData = gametime.GetTimeData();

        taxesData = new TaxesData(taxContainer.GetTaxes(), taxManager);
    }
}
/// <summary>
/// Records, for each dirt spawn point, whether dirt is currently there; index i matches spawns[i],
/// and spawns without dirt keep the default false.
/// </summary>
[Serializable]

public class DirtData
{
    public bool[] isDirtSpawned;

    public DirtData(DirtSpawn[] spawns)
    {
        isDirtSpawned = new bool[spawns.Length];
        for (int i = 0; i < isDirtSpawned.Length; i++)
        {
            if (spawns[i].SpawnedDirt != null)
            {
                isDirtSpawned[i] = true;
            }
            
        }
    }
}

/// <summary>
/// Saves pending orders and the boxes in the delivery truck together with the delivery countdown.
/// </summary>
[Serializable]
public class OrderManagerData
{
    public OrderData[] ordersData;
    public BoxData[] truckBoxesData;
    public int secondsToDelivery;

    public OrderManagerData(List<Order> orders, BoxInfo[] BoxesInTruck, int secondsToDelivery)
    {
        ordersData = new OrderData[orders.Count];
        for (int i = 0; i < orders.Count; i++)
        {
            ordersData[i] = new OrderData(orders[i]);
        }

        // With no truck boxes, truckBoxesData stays null rather than becoming an empty array, so
        // readers must handle both.
        if (BoxesInTruck != null)
        {
            truckBoxesData = new BoxData[BoxesInTruck.Length];
            for (int i = 0; i < truckBoxesData.Length; i++)
            {
                // Uses the BoxInfo overload of BoxData, which stores type and count only, so these
                // entries have no position.
                truckBoxesData[i] = new BoxData(BoxesInTruck[i]);
            }
        }
        
        this.secondsToDelivery = secondsToDelivery;
    }
}

/// <summary>
/// One saved order: the product type and how many were ordered.
/// </summary>
[Serializable]
public class OrderData
{
    public ProductType orderType;
    public int orderCount;

    public OrderData(Order order)
    {
        orderType = order.ProductType;
        orderCount = order.ProductCount;
    }
}

/// <summary>
/// Per-rack state: whether it is bought, its upgrade level and the product count on its shelf.
/// </summary>
[Serializable]
public class RackData
{
    public bool isBuyed;
    public int level;
    public int productsInRack;

    public RackData(Rack rack)
    {
        isBuyed = rack.RackUpgradeing.RackBuyed;
        level = rack.RackUpgradeing.RackLevel;
        productsInRack = rack.RackProducts.ProductsInRack;
    }
}

/// <summary>
/// Snapshot of one buyer: 2D position, walk route and flags, cart, shopping list, queue slot,
/// mental level and which prefab to respawn.
/// </summary>
[Serializable]
public class BuyerData
{
    public float[] position;
    public int selectedPath;
    public BuyerCartData savedBuyerCart;
    public BuyerListData savedBuyerList;
    public int queueInConveerID;
    public bool goToExit;
    public bool goToCashbox;
    public int mentalLevel;
    public int prefabID;
    public bool isTutorial;

    public BuyerData(GameObject Buyer)
    {
        buyer buyerScript = Buyer.GetComponent<buyer>();
        BuyerWalk BuyerWalkScript = Buyer.GetComponent<BuyerWalk>();
        // Only x and y are stored; z is not saved.
        position = new float[2];
        position[0] = Buyer.transform.position.x;
        position[1] = Buyer.transform.position.y;
        BuyerCart buyerCart = buyerScript.GetBuyerCart();
        // Cart contents and their costs are saved as two separate arrays taken from the cart's two
        // lists.
        savedBuyerCart = new BuyerCartData(buyerCart.Products,buyerCart.ProductsCosts);
        BuyList buyList = buyerScript.GetBuyList();
        savedBuyerList = new BuyerListData(buyList.NeedProductList);
        selectedPath = BuyerWalkScript.GetSelectedPath();
        goToExit = BuyerWalkScript.goToExit;
        goToCashbox = BuyerWalkScript.goToCashbox;
        queueInConveerID = buyerScript.queueInConveerID;
        mentalLevel = buyerScript.MentalLevel;
        prefabID = buyerScript.BuyerPrefabID;
        // A buyer is flagged as tutorial only by its GameObject tag; any other tag leaves
        // isTutorial false.
        if (Buyer.tag == "TutorialBuyer")
        {
            isTutorial = true;
        }
    }
}

/// <summary>
/// Converts a cart's products and their costs into two arrays whose lengths each follow their own
/// source list.
/// </summary>
[Serializable]
public class BuyerCartData
{
    public ProductData[] productsInCart;
    public ProductCostData[] productsCostsInCart;

    public BuyerCartData(List<Product> products, List<ProductCost> productsCosts)
    {
        productsInCart = new ProductData[products.Count];
        productsCostsInCart = new ProductCostData[productsCosts.Count];
        for (int i = 0; i < productsInCart.Length; i++)
        {
            productsInCart[i] = new ProductData(products[i]);
        }
        for (int i = 0; i < productsCostsInCart.Length; i++)
        {
            productsCostsInCart[i] = new ProductCostData(productsCosts[i]);
        }
    }
}

/// <summary>
/// Keeps the buyer's remaining shopping list as count and type pairs in list order.
/// </summary>
[Serializable]
public class BuyerListData
{
    public NeededProductData[] neededProductList;
    public BuyerListData(List<NeededProduct> neededProducts)
    {
        neededProductList = new NeededProductData[neededProducts.Count];
        for (int i = 0; i < neededProductList.Length; i++)
        {
            neededProductList[i] = new NeededProductData(neededProducts[i]);
        }
    }
}

[Serializable]
public class ProductData
{
    public float productMass;
    public ProductType productType;
    public int productCost;

    public ProductData(Product product)
    {
        productType = product.ProductType;
    }
}
[Serializable]
public class NeededProductData
{
    public int needCount;
    public ProductType needProductType;

    public NeededProductData(NeededProduct neededProduct)
    {
            needCount = neededProduct.NeedCount;
            needProductType = neededProduct.NeedProductType;
    }
}
/// <summary>
/// Cost of one cart item together with the RackLevel value stored beside it, both copied from
/// ProductCost.
/// </summary>
[Serializable]
public class ProductCostData
{
    public float ProductCost;
    public int RackLevel;
    public ProductCostData(ProductCost productCost)
    {
        this.ProductCost = productCost.productCost;
        this.RackLevel = productCost.RackLevel;
    }
}
/// <summary>
/// Copies each storage entry into a new ProductAmount with the same amount and type, keeping list
/// order.
/// </summary>
[Serializable]
public class BoxStorageData
{
    public ProductAmount[] savedProducts;

    public BoxStorageData(List<ProductAmount> products)
    {
        savedProducts = new ProductAmount[products.Count];
        for (int i = 0; i < products.Count; i++)
        { 
            savedProducts[i] = new ProductAmount(products[i].amount, products[i].productType);
        }
    }
}

/// <summary>
/// Holds the MoneyStatistics object taken from MarketStats.
/// </summary>
[Serializable]
public class StatisticData
{
    public MoneyStatistics moneyStatistics;

    public StatisticData(MarketStats marketStats)
    {
        moneyStatistics = marketStats.MoneyStatistics;
    }
}

/// <summary>
/// Game clock state: the day number, the time value and whether the day has ended.
/// </summary>
[Serializable]
public class TimeData
{
    public int day;
    public int time;
    public bool isDayEnded;

    public TimeData(int Day, int Time, bool IsDayEnded)
    {
        day = Day;
        time = Time;
        isDayEnded = IsDayEnded;
    }
}

/// <summary>
/// Stores the tax array given by the caller and the tax day read from TaxManager.
/// </summary>
[Serializable]
public class TaxesData
{
    public Tax[] taxes;
    public int taxDay;

    public TaxesData(Tax[] Savedtaxes, TaxManager taxManager)
    {
        taxes = Savedtaxes;
        taxDay = taxManager.TaxDay;
    }
}
