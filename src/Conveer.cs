using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Conveer : MonoBehaviour
{
    [SerializeField] GameObject ProductPrefab;
    [SerializeField] Transform ProductSpawnArea;
    [SerializeField] Transform SpawnPosition;
    [SerializeField] Image codeImg;
    [SerializeField] GameObject codePanel;
    [SerializeField] ParticleSystem MoneyParticle;
    [SerializeField] ProductMover codeMove;
    [SerializeField] MoneyManager money;
    [SerializeField] DirtSpawner dirtCounter;    

    private int ProductsInConveer=0;
    /// <summary>
    /// -1 makes the first snapshot always count as a changed product set.
    /// </summary>
    private int lastNetworkProductCount = -1;
    private string lastNetworkProductSignature;
    private List<float> ProductsCost;
    private int CheckedProducts;    
    private List<buyer> BuyersOnConveer;
    public bool IsCodeChecking => isCodeChecking;
    public bool IsProductsLoading => isProductsLoading;

    private bool isCodeChecking = false;
    private bool isProductsDeleting;
    private bool isProductsLoading;
    private int expectedProductsInConveer;
    private float productsLoadingStartedAt;
    private const float MaxProductsLoadingSeconds = 8f;

    // Counts how many sale effects have already been played on this client. The host increments
    // its own counter when a sale happens and pushes it through the network snapshot so the
    // money stream fires on every connected client too.
    private int saleEffectCounter = 0;
    /// <summary>
    /// -1 means no snapshot has been applied yet, so the first one only records a baseline.
    /// </summary>
    private int lastAppliedSaleEffectCounter = -1;

    // Cashier ownership lives inside the network snapshot so that every client agrees on
    // who is currently checking. Host-authoritative; remote clients apply whatever arrives.
    private int activeCashierPlayerId = -1;
    /// <summary>
    /// Maps product name to sprite so network items can be drawn from their name alone.
    /// </summary>
    private Dictionary<string, Sprite> productSpriteCache;
    // While this timer is active, remote conveyor snapshots are ignored. This prevents the host's
    // delayed world-state broadcast from overwriting the remote player's newly accepted item and
    // making it appear as if the item had to be brought back twice.
    private float holdNetworkSnapshotsUntil;

    void Start()
    {
        BuyersOnConveer = new List<buyer>();
        ProductsCost = new List<float>();
        BuildProductSpriteCache();
    }

    /// <summary>
    /// The position and tilt come from the count before the increment. ProductsCost and
    /// ProductsInConveer grow together, one entry per product.
    /// </summary>
    public void AddProductToConveer(Product product, float cost)
    {
        if (product == null || ProductPrefab == null || ProductSpawnArea == null)
        {
            return;
        }

        GameObject SpawnedProduct = Instantiate(ProductPrefab, ProductSpawnArea);
        SpawnedProduct.transform.localPosition = GetProductSpawnLocalPosition(ProductsInConveer);
        SpawnedProduct.transform.localEulerAngles = new Vector3(0f, 0f, GetProductSpawnRotation(ProductsInConveer));

        Rigidbody2D rb = SpawnedProduct.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.mass = product.Mass;
        }

        Image img = SpawnedProduct.GetComponent<Image>();
        if (img != null)
        {
            img.sprite = product.ProductTexture;
        }

        ProductInConveer item = SpawnedProduct.GetComponent<ProductInConveer>();
        if (item != null)
        {
            item.conveer = this;
            item.SetColor(product.ProductColor);
            item.SetProductName(product.name);
        }

        ProductsCost.Add(cost);
        ProductsInConveer++;
    }

    public void BeginProductsLoading(int expectedProductCount)
    {
        // Как только прибыл новый покупатель — предыдущий код проверки скрывается.
        // После загрузки кнопка/код проверки должны появиться снова заново.        
        codePanel.SetActive(false);
        isCodeChecking = false;
        isProductsLoading = true;
        // Taking the maximum keeps the expected count from dropping below the products already on
        // the belt.
        expectedProductsInConveer = Mathf.Max(expectedProductCount, ProductsInConveer);
        productsLoadingStartedAt = Time.time;
    }

    public void EndProductsLoading()
    {
        isProductsLoading = false;
        expectedProductsInConveer = ProductsInConveer;
    }

    private Vector3 GetProductSpawnLocalPosition(int productIndex)
    {
        const int columns = 4;
        const float xStep = 28f;
        const float yStep = 22f;

        int column = productIndex % columns;
        int row = productIndex / columns;
        // Columns are centred on x = 0. With index 5: column 1, row 1, so x = (1 - 1.5) * 28 = -14
        // and y = 22. Every fifth product starts a new row.
        float localX = (column - (columns - 1) * 0.5f) * xStep;
        float localY = row * yStep;
        return new Vector3(localX, localY, 0f);
    }

    private float GetProductSpawnRotation(int productIndex)
    {
        // The tilt stays in -40..39 degrees for non-negative indices. For example, index 3 gives
        // 111 % 80 - 40 = -9.
        return ((productIndex * 37) % 80) - 40;
    }

    private float CalculateProductsCost(List<float> Costs)
    {
        float result = 0;
        for (int i = 0; i < Costs.Count; i++)
        {
            result += Costs[i];
        }
        return result;
    }

    

    public void DeleteProductFromConveer()
    {
        if (isProductsDeleting)
        {
            return;
        }

        // Reset ProductsInConveer before the visuals are deleted so no further scan can be
        // accepted for the finished order.
        ProductsInConveer = 0;
        // Sale price is the summed cost minus half of it scaled by DirtPercent and a quarter of it
        // scaled by the buyer's MentalLevel, rounded up. For example, costs totalling 100 with
        // DirtPercent 0.2 and MentalLevel 0.4 give 100 - 10 - 10 = 80. It reads list index 0
        // directly, so at least one buyer must be queued.
        float soldProducts = Mathf.Ceil(
            CalculateProductsCost(ProductsCost)
            - CalculateProductsCost(ProductsCost) / 2 * dirtCounter.DirtPercent
            - CalculateProductsCost(ProductsCost) / 4 * BuyersOnConveer[0].MentalLevel);
        money.AddMoney(soldProducts);
        MarketStats.instance.MoneyStatistics.AddRenevue(soldProducts);
        // The counter is raised together with the sale so the next snapshot tells clients to
        // replay the effect.
        saleEffectCounter++;
        MoneyParticle.Play();

        // Revenue and the effect are applied immediately; the coroutine clears the visuals
        // and moves the queue on.
        StartCoroutine(DeletingProductsOnConveer());
    }

    public void AddBuyerToList(buyer Buyer)
    {
        BuyersOnConveer.Add(Buyer);

        // Only the first buyer to join starts loading its products immediately. Later buyers wait
        // until the head leaves.
        if (BuyersOnConveer.Count == 1)
        {
            int firstBuyerID = GetFirstBuyer();
            BuyersOnConveer[firstBuyerID].AddProductsToConveer();
        }

        // A queue id of 999 is treated as unassigned and gets the next id at the back of the
        // queue.
        if (Buyer.queueInConveerID == 999)
        {
            SetQueueIdToBuyerForNewBuyer();
        }

        ChangeBuyersPosition();
    }

    /// <summary>
    /// Saved buyers keep their stored queue id and are neither renumbered nor moved here.
    /// </summary>
    public void AddSavedBuyerToList(buyer Buyer)
    {
        BuyersOnConveer.Add(Buyer);
    }

    /// <summary>
    /// Loads the head buyer's products after saved buyers have been restored. Does nothing on an
    /// empty queue.
    /// </summary>
    public void AddSavedProducts()
    {
        if (BuyersOnConveer.Count != 0)
        {
            int firstBuyerID = GetFirstBuyer();
            BuyersOnConveer[firstBuyerID].AddProductsToConveer();
        }
    }

    private void SetQueueIdToBuyerForNewBuyer()
    {
        int lastIndex = BuyersOnConveer.Count - 1;
        // The new buyer's id equals its list index, which assumes the earlier buyers already hold
        // 0 to Count - 2.
        BuyersOnConveer[lastIndex].SetQueueId(BuyersOnConveer.Count - 1);
    }

    /// <summary>
    /// Decrements every queue id above leftQueueId. The default of -1 shifts all of them, e.g. ids
    /// 1 and 2 become 0 and 1 after the head leaves.
    /// </summary>
    private void SetQueueIdForAllBuyers(int leftQueueId = -1)
    {
        for (int i = 0; i < BuyersOnConveer.Count; i++)
        {
            if (BuyersOnConveer[i].queueInConveerID > leftQueueId)
            {
                BuyersOnConveer[i].SetQueueId(BuyersOnConveer[i].queueInConveerID - 1);
            }
        }
    }    

    /// <summary>
    /// A nonzero id is used both as a list index and as the queue id passed to the renumbering.
    /// This relies on list order matching queue ids.
    /// </summary>
    public void DeleteBuyerFromList(int id)
    {
        // Id 0 is the buyer at the register. That path clears the whole order through the
        // coroutine rather than removing just the buyer.
        if (id == 0)
        {
            if (isProductsDeleting)
            {
                return;
            }

            // A dissatisfied client also needs to reset its local cash register state. Otherwise
            // its cashbox can remain locked on the client and the next customer never starts scanning.
            ProductsInConveer = 0;
            codePanel.SetActive(false);
            isCodeChecking = false;
            StartCoroutine(DeletingProductsOnConveer());
            return;
        }

        BuyersOnConveer[id].GetComponent<BuyerWalk>().GoingToExit();
        BuyersOnConveer[id].GetComponent<buyer>().LeaveFromCashbox();
        BuyersOnConveer.RemoveAt(id);
        SetQueueIdForAllBuyers(id);
        ChangeBuyersPosition();
    }

    IEnumerator DeletingProductsOnConveer()
    {
        // These flags are set first, so CanCheckProductNow is false and snapshots carry no
        // products until the reset completes.
        isProductsDeleting = true;
        isProductsLoading = false;
        expectedProductsInConveer = 0;
        codePanel.SetActive(false);
        isCodeChecking = false;

        ClearConveyorProductObjects();
        CheckedProducts = 0;

        if (BuyersOnConveer.Count > 0)
        {
            int FirstBuyerID = GetFirstBuyer();

            BuyersOnConveer[FirstBuyerID].GetComponent<BuyerWalk>().GoingToExit();
            BuyersOnConveer[FirstBuyerID].GetComponent<buyer>().LeaveFromCashbox();
            BuyersOnConveer.RemoveAt(FirstBuyerID);
        }

        ProductsCost.Clear();
        SetQueueIdForAllBuyers();
        ChangeBuyersPosition();

        // Разблокируем кассу только после полного сброса состояния.
        isProductsDeleting = false;

        // Destroy only takes effect at the end of the frame, so waiting one frame lets the cleared
        // products disappear before the next buyer's products are spawned.
        yield return null;

        StartFirstBuyerProductsIfReady();
    }

    private int GetFirstBuyer()
    {
        // Buyers with queue id 100 or higher are never picked. Index 0 is returned when none is
        // lower or the list is empty.
        int lowestQueueId = 100;
        int indexInListBuyersOnConveer = 0;

        for (int i = 0; i < BuyersOnConveer.Count; i++)
        {
            if (BuyersOnConveer[i].queueInConveerID < lowestQueueId)
            {
                lowestQueueId = BuyersOnConveer[i].queueInConveerID;
                indexInListBuyersOnConveer = i;
            }
        }

        return indexInListBuyersOnConveer;
    }

    public void ChangeBuyersPosition()
    {
        for (int i = 0; i < BuyersOnConveer.Count; i++)
        {
            BuyersOnConveer[i].GetComponent<BuyerWalk>().ChangePositionOnCashBox();
        }        
    }

    public void CheckProduct()
    {
        if (!CanCheckProductNow())
        {
            return;
        }

        CheckedProducts++;
        isCodeChecking = false;

        // The scan that reaches the product count completes the sale.
        if (CheckedProducts == ProductsInConveer)
        {
            // The final scan finishes the order immediately. Keep the reset/sale instant and let
            // the conveyor cleanup coroutine destroy the visible scan objects.
            DeleteProductFromConveer();
        }
    }

    public void CreateCode(Color productColor)
    {
        codePanel.SetActive(true);
        codeImg.color = productColor;
        codeMove.ChangeStartPosition();
        isCodeChecking = true;
    }

    public bool CanCheckProductNow()
    {
        // Scans are refused during deletion or loading, on an empty belt, and once every product
        // has been checked.
        return !isProductsDeleting && !isProductsLoading && ProductsInConveer > 0 && CheckedProducts < ProductsInConveer;
    }

    public bool CanPlayerUseCashier(int playerId)
    {
        // This check is called before the optimistic local result. If another player already owns the
        // cashbox, the click must be ignored.
        if (!CoopLanRuntime.IsActive)
        {
            return true;
        }

        // A desk is free when activeCashierPlayerId is -1. Otherwise only its owner may use it.
        return activeCashierPlayerId < 0 || activeCashierPlayerId == playerId;
    }

    public void SetCashierOwner(int playerId)
    {
        // Negative ids are ignored, so -1 stays reserved for a free desk.
        if (playerId < 0 || !CanPlayerUseCashier(playerId))
        {
            return;
        }

        activeCashierPlayerId = playerId;
    }

    public void ClearCashierOwner(int playerId)
    {
        // Only the current owner may release the desk. Otherwise a stale signal from a player who
        // clicked earlier could clear another player's ownership.
        if (activeCashierPlayerId == playerId || playerId < 0)
        {
            activeCashierPlayerId = -1;
        }
    }

    public void ConfirmNetworkCheckLocally()
    {
        // Once the host confirms the check, close the temporary local code panel.
        // The regular host snapshot remains authoritative for every other state.
        codePanel.SetActive(false);
        isCodeChecking = false;
    }

    public void HoldNetworkSnapshots(float seconds)
    {
        // This intentionally lets the local player own the conveyor for a short moment. When the
        // host sends its state, it is usually one scan/order update behind what the remote player
        // has just clicked; accepting that snapshot would restore the recently used item.
        holdNetworkSnapshotsUntil = Mathf.Max(holdNetworkSnapshotsUntil, Time.time + seconds);
    }

    public int PositionInQueue(buyer Buyer)
    {
        // Returns the buyer's index in this conveyor's list, or the list size when the buyer
        // is not queued here.
        for (int i = 0; i < BuyersOnConveer.Count; i++)
        {
            if (BuyersOnConveer[i] == Buyer)
            {
                return i;
            }
        }

        return BuyersOnConveer.Count;
    }

    public bool IsLocalConveyorInteractionActive()
    {
        // While the hold timer runs, a host snapshot cannot overwrite the local conveyor
        // with the old queue.
        if (Time.time < holdNetworkSnapshotsUntil)
        {
            return true;
        }

        // Ignore authoritative conveyor snapshots while this device is actively scanning/checking.
        // This prevents the host's old visual list from flashing back on top of the touched items
        // or clearing the local code sprite.
        if (isCodeChecking)
        {
            return true;
        }

        // Any product the local player is dragging or touching also blocks incoming snapshots.
        for (int i = 0; i < ProductSpawnArea.childCount; i++)
        {
            ProductInConveer item = ProductSpawnArea.GetChild(i).GetComponent<ProductInConveer>();
            if (item != null && item.IsInteracting())
            {
                return true;
            }
        }

        return false;
    }

    private void Update()
    {
        // Products are loaded over several frames; if loading does not finish in time,
        // unlock the conveyor with the products that are already present.
        if (isProductsLoading && Time.time - productsLoadingStartedAt > MaxProductsLoadingSeconds)
        {
            isProductsLoading = false;
            expectedProductsInConveer = ProductsInConveer;
        }
    }    

    public ConveyorSnapshot BuildNetworkSnapshot()
    {
        ConveyorSnapshot s = new ConveyorSnapshot();
        s.codePanelActive = codePanel.activeSelf;
        s.codeColorR = codeImg.color.r;
        s.codeColorG = codeImg.color.g;
        s.codeColorB = codeImg.color.b;
        s.codeColorA = codeImg.color.a;
        s.codeLocalX = codeMove.transform.localPosition.x;
        s.codeLocalY = codeMove.transform.localPosition.y;
        s.codeLocalZ = codeMove.transform.localPosition.z;
        s.isCodeChecking = isCodeChecking;
        s.productsInConveer = ProductsInConveer;
        // The expected count sent is never lower than the count actually present.
        s.expectedProductsInConveer = Mathf.Max(ProductsInConveer, expectedProductsInConveer);
        s.checkedProducts = CheckedProducts;
        s.saleEffectCounter = saleEffectCounter;
        s.activeCashierPlayerId = activeCashierPlayerId;
        s.isProductsLoading = isProductsLoading;
        List<ConveyorProductSnapshot> productsInArea = new List<ConveyorProductSnapshot>();
        // While deleting, an empty product list is sent even though child objects may still exist.
        // This way clients clear the conveyor instead of copying objects that are about to be
        // destroyed.
        if (ProductsInConveer == 0 || isProductsDeleting)
        {
            s.products = productsInArea.ToArray();
            return s;
        }

        for (int i = 0; i < ProductSpawnArea.childCount; i++)
        {
            Transform product = ProductSpawnArea.GetChild(i);
            ProductInConveer item = product.GetComponent<ProductInConveer>();
            Image imgComp = product.GetComponent<Image>();
            // Children without both components are skipped, so snapshot indices can differ from
            // child indices on the sending side.
            if (item == null || imgComp == null)
            {
                continue;
            }

            ConveyorProductSnapshot p = new ConveyorProductSnapshot();
            p.productName = item.GetProductName();
            p.x = product.localPosition.x;
            p.y = product.localPosition.y;
            p.z = product.localPosition.z;
            p.rotZ = product.localEulerAngles.z;
            Color color = item.GetProductColor();
            p.colorR = color.r;
            p.colorG = color.g;
            p.colorB = color.b;
            p.colorA = color.a;
            p.imageAlpha = item.GetImageAlpha();
            productsInArea.Add(p);

        }

        s.products = productsInArea.ToArray();
        return s;
    }

    public void ApplyNetworkSnapshot(ConveyorSnapshot snapshot)
    {
        if (snapshot == null)
        {
            return;
        }

        codePanel.SetActive(snapshot.codePanelActive);
        codeImg.color = new Color(snapshot.codeColorR, snapshot.codeColorG, snapshot.codeColorB, snapshot.codeColorA);
        codeMove.transform.localPosition = new Vector3(snapshot.codeLocalX, snapshot.codeLocalY, snapshot.codeLocalZ);

        // A null product array is treated as an empty conveyor.
        int productCount = snapshot.products != null ? snapshot.products.Length : 0;
        isCodeChecking = snapshot.isCodeChecking;
        int targetProductCount = Mathf.Max(snapshot.productsInConveer, snapshot.expectedProductsInConveer);
        // If the snapshot already reports target count > 0 but not all product visuals exist yet,
        // keep the conveyor locked until the loading completes.
        isProductsLoading = snapshot.isProductsLoading || productCount < targetProductCount;
        expectedProductsInConveer = targetProductCount;

        // Transfer ownership BEFORE changing the rendered product count. On some clients,
        // the cash-register internals can run scan events while spawning product objects.
        ProductsInConveer = snapshot.productsInConveer;
        CheckedProducts = snapshot.checkedProducts;
        activeCashierPlayerId = snapshot.activeCashierPlayerId;

        // Replay the sale exactly once when the host signals that a new sale just happened.
        if (lastAppliedSaleEffectCounter == -1)
        {
            // The first applied snapshot is only a baseline. Playing here would repeat the
            // sale sound/particle on join.
            lastAppliedSaleEffectCounter = snapshot.saleEffectCounter;
        }
        else if (snapshot.saleEffectCounter != lastAppliedSaleEffectCounter)
        {
            lastAppliedSaleEffectCounter = snapshot.saleEffectCounter;
            if (MoneyParticle != null)
            {
                MoneyParticle.Play();
            }
            if (money != null)
            {
                money.PlayNetworkMoneySound();
            }
        }

        string productSignature = BuildProductSignature(snapshot.products);
        // The signature is compared against the previous snapshot's. A change in count or in the
        // ordered product names forces full alpha and resets each item's network scan state.
        bool productVisualSetChanged = productCount != lastNetworkProductCount || productSignature != lastNetworkProductSignature;
        lastNetworkProductCount = productCount;
        lastNetworkProductSignature = productSignature;

        // Surplus children are removed from the end, so the first productCount children stay in
        // place and are reused by index below. Because Destroy is deferred, childCount does not
        // shrink this frame.
        for (int i = ProductSpawnArea.childCount - 1; i >= productCount; i--)
        {
            Destroy(ProductSpawnArea.GetChild(i).gameObject);
        }

        while (ProductSpawnArea.childCount < productCount)
        {
            GameObject spawnedProduct = Instantiate(ProductPrefab, ProductSpawnArea);
            ProductInConveer item = spawnedProduct.GetComponent<ProductInConveer>();
            if (item != null)
            {
                item.conveer = this;
                item.SetNetworkVisualMode(true);
            }
        }

        for (int i = 0; i < productCount; i++)
        {
            ConveyorProductSnapshot productSnapshot = snapshot.products[i];
            Transform product = ProductSpawnArea.GetChild(i);
            product.localPosition = new Vector3(productSnapshot.x, productSnapshot.y, productSnapshot.z);
            product.localEulerAngles = new Vector3(0f, 0f, productSnapshot.rotZ);

            ProductInConveer item = product.GetComponent<ProductInConveer>();
            if (item != null)
            {
                item.SetProductName(productSnapshot.productName);
                item.SetColor(new Color(productSnapshot.colorR, productSnapshot.colorG, productSnapshot.colorB, productSnapshot.colorA));
                // Multiplayer snapshots can recreate sprites once per frame while settling. Keep the current
                // icon visible so objects do not flicker/blink while the visual state is being synchronized.
                item.SetImageAlpha(productVisualSetChanged ? 1f : productSnapshot.imageAlpha);
                item.SetSprite(FindProductSpriteByName(productSnapshot.productName));
                item.SetNetworkVisualMode(true);
                if (productVisualSetChanged)
                {
                    item.ResetNetworkScanState();
                }
            }
        }

        // An empty snapshot resets the local check state. Without this, the code panel or loading
        // lock could persist after the order ends.
        if (productCount == 0)
        {
            codePanel.SetActive(false);
            isCodeChecking = false;
            CheckedProducts = 0;
            isProductsLoading = false;
            expectedProductsInConveer = 0;
        }
    }

    private void ClearConveyorProductObjects()
    {
        if (ProductSpawnArea == null)
        {
            return;
        }

        // Iterates backwards so indices stay valid while children are destroyed.
        for (int i = ProductSpawnArea.childCount - 1; i >= 0; i--)
        {
            Destroy(ProductSpawnArea.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Called one frame after cleanup. The new head's add flag is reset before it is asked to place
    /// products again.
    /// </summary>
    void StartFirstBuyerProductsIfReady()
    {
        if (BuyersOnConveer.Count == 0)
        {
            return;
        }

        int firstBuyerID = GetFirstBuyer();

        if (BuyersOnConveer[firstBuyerID].isAddProductsInConveer)
        {
            BuyersOnConveer[firstBuyerID].DeselectIsAddProduct();
        }

        BuyersOnConveer[firstBuyerID].AddProductsToConveer();
    }

    /// <summary>
    /// Names are joined with '|' in order, and null entries are skipped. For example, ["A", "B"]
    /// gives "A|B|". A null or empty array gives an empty string.
    /// </summary>
    string BuildProductSignature(ConveyorProductSnapshot[] products)
    {
        if (products == null || products.Length == 0)
        {
            return string.Empty;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i] == null) continue;
            sb.Append(products[i].productName);
            sb.Append('|');
        }
        return sb.ToString();
    }

    Sprite FindProductSpriteByName(string productName)
    {
        if (string.IsNullOrEmpty(productName))
        {
            return null;
        }

        // The cache is rebuilt when empty, for when the catalog was not ready at Start.
        if (productSpriteCache == null || productSpriteCache.Count == 0)
        {
            BuildProductSpriteCache();
        }

        if (productSpriteCache != null && productSpriteCache.TryGetValue(productName, out Sprite sprite))
        {
            return sprite;
        }

        return null;
    }

    void BuildProductSpriteCache()
    {
        productSpriteCache = new Dictionary<string, Sprite>();
        ProductsInformation productCatalog = Singleton<ProductsInformation>.Instance;

        if (productCatalog == null || productCatalog.Products == null)
        {
            return;
        }

        for (int categoryIndex = 0; categoryIndex < productCatalog.Products.Length; categoryIndex++)
        {
            ProductInfo category = productCatalog.Products[categoryIndex];
            if (category == null || category.Products == null)
            {
                continue;
            }

            for (int productIndex = 0; productIndex < category.Products.Length; productIndex++)
            {
                Product product = category.Products[productIndex];
                if (product == null || string.IsNullOrEmpty(product.name))
                {
                    continue;
                }

                // When names repeat, the first product's sprite is kept.
                if (!productSpriteCache.ContainsKey(product.name))
                {
                    productSpriteCache.Add(product.name, product.ProductTexture);
                }
            }
        }
    }
}
