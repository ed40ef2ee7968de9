/*
 * Drives one customer. On start it picks a random shopping list, then takes needed products from
 * racks into its cart, and at the cashbox it joins the conveyor queue and loads its cart onto the
 * belt. One coroutine polls rack stock every five seconds and sends the buyer to the exit or the
 * cashbox once none of its needed types are stocked. A patience coroutine raises MentalLevel until
 * the buyer is dropped from the queue. Saved and networked buyers are restored through
 * SetSavedSettings and the Set and Apply methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class buyer : MonoBehaviour
{
    [SerializeField] private int MinProductInCart = 2;
    [SerializeField] private int MaxProductInCart = 6;
    [SerializeField] private BuyerCart cart;
    [SerializeField] private BuyList NeedProductList;

    [SerializeField] private Sprite[] MentaiSprites;
    [SerializeField] private AudioClip[] footStepsSounds;
    [SerializeField] private AudioSource AU;

    private Conveer conveer;
    /// <summary>
    /// The value 999 marks a buyer outside the conveyor queue. Start, LeaveFromCashbox and
    /// SetSavedSettings rely on it.
    /// </summary>
    public int queueInConveerID { get; private set; }
    private MarketProductManager productManager;
    private Product savedProduct;
    public bool isAddProductsInConveer { get; private set; }
    public int MentalLevel { get; private set; }
    public int BuyerPrefabID { get; private set; }
    public int NetworkId { get; private set; }
    public bool IsTutorialBuyer { get; private set; }
    public bool IsSavedBuyer = false;
    private bool isInit;

    private void Start()
    {
        // If SetSavedSettings already ran BuyerInit, isInit prevents a second rack-check
        // coroutine. A saved buyer keeps its restored list.
        if (!isInit) { BuyerInit(); }
        if (!IsSavedBuyer) { 
            FillNeedProducts();
            queueInConveerID = 999;
        }
    }

    private void BuyerInit()
    {
        isInit = true;
        BuyerWalk walk = GetComponent<BuyerWalk>();
        conveer = FindObjectOfType<Conveer>();
        productManager = FindObjectOfType<MarketProductManager>();
        walk.SetConveer(conveer);
        StartCoroutine(CheckProductsOnRack());
    }

    private void FillNeedProducts()
    {
        int MaxProductType = (int)System.Enum.GetValues(typeof(ProductType)).Cast<ProductType>().Max();
        // Random.Range on ints excludes its maximum, so the defaults 2 and 6 give 2 to 5 draws.
        int NeedProductCount = Random.Range(MinProductInCart, MaxProductInCart);
        NeedProductList.ClearList();
        List<int> avalibleProducts = new List<int>();
        if (!productManager.EmptyMarket)
        {
            // Rack index i holds product type i + 1, hence the offset.
            for (int i = 0; i < MaxProductType; i++)
            {
                if (productManager.ProductsOnRacks[i].CountOfProduct > 0)
                {
                    avalibleProducts.Add(i + 1);
                }
            }
            for (int i = 0; i < NeedProductCount; i++)
            {
                // Draws repeat freely, so a type may be added more than once.
                int chosenProduct = Random.Range(0, avalibleProducts.Count);
                ProductType type = (ProductType)avalibleProducts[chosenProduct];
                NeedProductList.AddProductToList(type);
            }
        }
        else
        {
            for (int i = 0; i < NeedProductCount; i++)
            {
                // Draws from 1 through the largest enum value, never 0.
                ProductType type = (ProductType)Random.Range(1, MaxProductType + 1);
                NeedProductList.AddProductToList(type);
            }

        }
    }

    /// <summary>
    /// Checks every 5 seconds, and the cooldown grows by 5 after each check, so the buyer can leave
    /// from the fifth check, 25 seconds in, onward. An empty cart sends the buyer to the exit, a
    /// filled one to the cashbox.
    /// </summary>
    private IEnumerator CheckProductsOnRack()
    {
        int ExitCooldown = 0;
        while (true)
        { 
            yield return new WaitForSeconds(5);
            bool HaveProductOnRack = false;
            for (int i = 0; i < NeedProductList.NeedProductList.Count; i++)
            {
                // Subtracting one matches the rack index offset used in FillNeedProducts.
                if(productManager.ProductsOnRacks[(int)NeedProductList.NeedProductList[i].NeedProductType-1].CountOfProduct > 0)
                {
                    HaveProductOnRack = true;
                }
            }
            if(!HaveProductOnRack && ExitCooldown >= 20)
            {
                if(cart.Products.Count == 0)
                {
                    GetComponent<BuyerWalk>().GoingToExit();
                    NeedProductList.ClearList();
                    yield break;
                }
                else
                {
                    GetComponent<BuyerWalk>().GoingToCashbox();
                    NeedProductList.ClearList();
                    yield break;
                }
            }
            ExitCooldown += 5;

        }
    }

    /// <summary>
    /// DeleteProduct returns how many were actually taken, up to the needed count. That many
    /// products, each picked at random from the rack's ProductList, go into the cart with the rack
    /// level.
    /// </summary>
    public void TakeProductFromRack(ref Rack SelectedRack)
    {    
            int neededProductIndex = NeedProductList.GetNeededProductID(SelectedRack.RackProducts.ProductType);
            if (neededProductIndex != -1)
            {
                int CountOfTakedProduct = SelectedRack.RackProducts.DeleteProduct(NeedProductList.NeedProductList[neededProductIndex].NeedCount);
                NeedProductList.DeleteProduct(neededProductIndex, CountOfTakedProduct);
                for (int i = 0; i < CountOfTakedProduct; i++)
                {
                    int productID = Random.Range(0, SelectedRack.RackProducts.ProductList.Length); 
                    savedProduct = SelectedRack.RackProducts.ProductList[productID];
                cart.AddProduct(savedProduct, SelectedRack.RackUpgradeing.RackLevel);
                }
            }
        
    }

    /// <summary>
    /// Racks not yet bought never match. Otherwise this returns true if any needed entry has the
    /// rack's product type.
    /// </summary>
    public bool CheckRackType(Rack rack)
    {
        if(rack.RackUpgradeing.RackBuyed == false)
        {
            return false;
        }
        for (int i = 0; i < NeedProductList.NeedProductList.Count; i++)
        {
            if (NeedProductList.NeedProductList[i].NeedProductType == rack.RackProducts.ProductType)
            {
                return true;
            }
        }
        return false;
    }
    public bool BuyedAllProducts()
    {
        if (NeedProductList.NeedProductList.Count == 0)
        {
            return true;
        }
        return false;
    }
    public void StayOnCashbox()
    {
        conveer.AddBuyerToList(GetComponent<buyer>());
        StartCoroutine(ChangeingMental(false));
    }

    /// <summary>
    /// The flag blocks a second loading coroutine until DeselectIsAddProduct clears it.
    /// </summary>
    public void AddProductsToConveer()
    {
        if (!isAddProductsInConveer)
        {
            isAddProductsInConveer = true;
            StartCoroutine(AddProducts(cart.Products, cart.ProductsCosts));
        }      
    }

    /// <summary>
    /// Checks once a second whether the buyer is still walking, then finds the conveyor again and
    /// wraps the loading in the Begin and End calls. It places one product every half second, so 4
    /// products take about 2 seconds. Only the first min(products, costs) pairs are loaded, and
    /// null products are skipped but still wait their half second.
    /// </summary>
    IEnumerator AddProducts(List<Product> Products, List<ProductCost> costs)
    {
        BuyerWalk walk = GetComponent<BuyerWalk>();
        while (walk.isWalk)
        {
            yield return new WaitForSeconds(1);
            if (!walk.isWalk)
            {
                break;
            }
        }
        conveer = FindObjectOfType<Conveer>();
        if (conveer == null || Products == null || costs == null)
        {
            yield break;
        }
        int count = Mathf.Min(Products.Count, costs.Count);
        conveer.BeginProductsLoading(count);
        for (int i = 0; i < count; i++)
        {
            if (Products[i] != null)
            {
                conveer.AddProductToConveer(Products[i], costs[i].productCost);
            }
            yield return new WaitForSeconds(0.5f);
        }
        conveer.EndProductsLoading();
    }

    /// <summary>
    /// Each level is shown for 45 seconds before it rises. Starting from 0, the buyer shows sprites
    /// 0, 1 and 2 and leaves the queue after 135 seconds, while a restored level 2 leaves after 45.
    /// MentaiSprites needs at least three entries.
    /// </summary>
    IEnumerator ChangeingMental(bool IsActived)
    {
        if (IsActived == false)
        {
            MentalLevel = 0;
        }
        while (MentalLevel < 3)
        {
            ShowMentalUI(MentalLevel);
            yield return new WaitForSeconds(45f);
            MentalLevel += 1;
        }
        conveer.DeleteBuyerFromList(queueInConveerID);
    }

    private void ShowMentalUI(int mentalLevel)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = MentaiSprites[mentalLevel];
    }
    private void DisableMentalUI()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Stopping all coroutines also ends the rack check and any loading still running.
    /// </summary>
    public void LeaveFromCashbox()
    {
        queueInConveerID = 999;
        StopAllCoroutines();
        DisableMentalUI();
    }
    public void SetQueueId(int id)
    {
        queueInConveerID = id;

    }

    /// <summary>
    /// Index 0 is never drawn, and the played clip is swapped into slot 0, so the clip just played
    /// can't be picked next. Needs at least two clips.
    /// </summary>
    public void PlayStepSound()
    {
        int ind = Random.Range(1, footStepsSounds.Length);
        AU.clip = footStepsSounds[ind];
        AU.PlayOneShot(AU.clip);
        footStepsSounds[ind] = footStepsSounds[0];
        footStepsSounds[0] = AU.clip;
    }

    public BuyerCart GetBuyerCart()
    {
        return cart;
    }

    public BuyList GetBuyList()
    {
        return NeedProductList;
    }

    public void DeselectIsAddProduct()
    {
        isAddProductsInConveer = false;
    }

    /// <summary>
    /// Runs BuyerInit directly and sets isInit, so Start skips it afterwards. Cart products are
    /// rebuilt from productsInCart alongside the cost entries, and each needed entry is added
    /// needCount times. A queue ID other than 999 sends the buyer back to the cashbox queue with
    /// its saved patience level.
    /// </summary>
    public void SetSavedSettings(BuyerData data)
    {
        BuyerInit();
        for(int i = 0; i < data.savedBuyerCart.productsCostsInCart.Length; i++)
        {
            Product product = ScriptableObject.CreateInstance<Product>();
            product.SetSavedProperties(data.savedBuyerCart.productsInCart[i]);
            cart.AddProduct(product, data.savedBuyerCart.productsCostsInCart[i].RackLevel);
        }
        for(int i = 0; i < data.savedBuyerList.neededProductList.Length; i++)
        {
            for(int b = 0; b < data.savedBuyerList.neededProductList[i].needCount; b++)
            {
                NeedProductList.AddProductToList(data.savedBuyerList.neededProductList[i].needProductType);
            }
        }
        queueInConveerID = data.queueInConveerID;
        if (queueInConveerID != 999)
        {
            GetComponent<BuyerWalk>().GoingToCashbox();
            conveer.AddSavedBuyerToList(GetComponent<buyer>());
            MentalLevel = data.mentalLevel;
            StartCoroutine(ChangeingMental(true));
        }
        
    }

    public void SetPrefabID(int ID)
    {
        BuyerPrefabID = ID;
    }

    public void SetNetworkId(int id)
    {
        NetworkId = id;
    }

    public void SetTutorialBuyer(bool isTutorial)
    {
        IsTutorialBuyer = isTutorial;
    }

    /// <summary>
    /// Changes only the visuals. The level is clamped to the sprite range, so 5 with three sprites
    /// shows sprite 2, and MentalLevel stays unchanged.
    /// </summary>
    public void ApplyNetworkMentalState(int mentalLevel, bool show)
    {
        if (transform.childCount == 0)
        {
            return;
        }

        GameObject mentalNode = transform.GetChild(0).gameObject;

        mentalNode.SetActive(show);
        if (!show || MentaiSprites == null || MentaiSprites.Length == 0)
        {
            return;
        }

        int clampedLevel = Mathf.Clamp(mentalLevel, 0, MentaiSprites.Length - 1);

        SpriteRenderer renderer = mentalNode.GetComponent<SpriteRenderer>();

        if (renderer != null)
        {
            renderer.sprite = MentaiSprites[clampedLevel];
        }
        
    }
}
