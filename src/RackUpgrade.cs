/*
 * Handles buying and upgrading one rack and switches between its bought and unbought look. On a
 * co-op client, buy and upgrade requests go to the host as an "RC|" prefix plus a JSON
 * RackCommandPacket naming the action and the rack's sibling index, and nothing changes locally.
 * The host runs the money checks, and the client later mirrors the result through
 * ApplyNetworkState. SetSaveData applies loaded state through the same ChangeToBuyed path as a
 * purchase.
 */
using UnityEngine;
using UnityEngine.Events;

public class RackUpgrade : MonoBehaviour
{
    [Header ("Level")]
    [SerializeField] 
    private int rackLevel;
    private bool rackBuyed;
    [SerializeField] 
    private int maxRackLevel;
    [SerializeField]
    private UnityEvent onRackBuy;
    [Header ("Price")]
    [SerializeField] 
    private int rackPrice;
    [SerializeField] 
    private float rackPriceMultiply;
    [SerializeField] 
    private int scoreFromBuyRack = 300;
    [Header("Sprites")] 
    [SerializeField] 
    private Sprite nonBuyedRack;
    [SerializeField] 
    private BoxCollider2D rackCollider;
    private MoneyManager money;

    [SerializeField] public int RackLevel => rackLevel;
    public float RackPriceMultiply => rackPriceMultiply;
    public int RackPrice => rackPrice;
    public int MaxRackLevel => maxRackLevel;
    public bool RackBuyed => rackBuyed;

    private void Start()
    {
        money = GameObject.Find("MoneyManager").GetComponent<MoneyManager>();
        // Clients hide the rack and disable its collider until the host's state arrives.
        if (CoopLanRuntime.IsClient)
        {
            GetComponent<SpriteRenderer>().sprite = null;
            rackCollider.enabled = false;
            return;
        }

        // Unbought racks show the unbought sprite on the Enviroment layer and cannot be hit.
        if (!rackBuyed)
        {
            GetComponent<SpriteRenderer>().sprite = nonBuyedRack;
            GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("Enviroment");
            rackCollider.enabled = false;
        }
    }

    /// <returns>You can just return <b>rackBuyed</b> variable for checking if rack buyed or not</returns>
    public bool IsBuyed()
    {
        return rackBuyed;
    }
    // Улучшает стеллаж
    public void UpgradeRackLevel()
    {
        if (CoopLanRuntime.IsClient)
        {
            RackCommandPacket command = new RackCommandPacket
            {
                action = "upgrade",
                rackIndex = transform.GetSiblingIndex()
            };
            CoopLanRuntime.SendClientMessage?.Invoke("RC|" + JsonUtility.ToJson(command));
            return;
        }

        // Upgrade cost is (int)(rackPrice * (rackPriceMultiply * rackLevel)): with price 100,
        // multiplier 1.5 and level 2 it is 300. The level must also be below maxRackLevel.
        if (money.Money >= (int)(rackPrice * (rackPriceMultiply * rackLevel)) && rackLevel < maxRackLevel)
        {
            MarketStats.instance.MoneyStatistics.AddRackUpgradeSpending((int)(rackPrice * (rackPriceMultiply * rackLevel)));
            money.RemoveMoney((int)(rackPrice * (rackPriceMultiply * rackLevel)));
            rackLevel++;
        }
    }
    
    // Покупает стеллаж
    public void BuyRack()
    {
        if (CoopLanRuntime.IsClient)
        {
            RackCommandPacket command = new RackCommandPacket
            {
                action = "buy",
                rackIndex = transform.GetSiblingIndex()
            };
            CoopLanRuntime.SendClientMessage?.Invoke("RC|" + JsonUtility.ToJson(command));
            return;
        }

        // Buying costs the base rackPrice, succeeds only once and sets the level to 1.
        if (money.Money >= rackPrice && rackBuyed == false)
        {
            MarketStats.instance.MoneyStatistics.AddRackSpending(rackPrice);
            money.RemoveMoney(rackPrice);
            rackLevel = 1;
            rackBuyed = true;
            GetComponentInChildren<ParticleSystem>().Play();
            ChangeToBuyed();
        }
    }


    /// <summary>
    /// A bought rack goes through ChangeToBuyed, so loading also adds its score, unlocks its
    /// product and fires onRackBuy.
    /// </summary>
    public void SetSaveData(bool isBuyed, int level)
    {
        rackLevel = level;
        rackBuyed = isBuyed;
        if (isBuyed)
        {
             ChangeToBuyed();
        }
        
    }

    /// <summary>
    /// Switches to the bought look and runs the purchase side effects: product info refresh, score,
    /// product unlock and the onRackBuy event.
    /// </summary>
    private void ChangeToBuyed()
    {
        rackCollider.enabled = true;
        GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("Ground");
        GetComponent<RackProductsInfo>().ChangeRackSprite();
        FindObjectOfType<MarketProductManager>().UpdateProductInfo();
        FindObjectOfType<Market>().AddScore(scoreFromBuyRack);
        FindObjectOfType<OrderProductsLocker>().UnlockProduct(GetComponent<RackProductsInfo>().ProductType);
        onRackBuy.Invoke();
    }

    /// <summary>
    /// Mirrors host state on a client. Unlike ChangeToBuyed it adds no score and unlocks nothing.
    /// The particle effect and onRackBuy fire only on the change from unbought to bought, so
    /// repeated updates do not replay them.
    /// </summary>
    public void ApplyNetworkState(bool isBuyed, int level)
    {
        bool wasBuyed = rackBuyed;
        rackLevel = level;
        rackBuyed = isBuyed;

        if (isBuyed)
        {
            rackCollider.enabled = true;
            GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("Ground");
            GetComponent<RackProductsInfo>().ChangeRackSprite();

            if (!wasBuyed)
            {
                ParticleSystem effect = GetComponentInChildren<ParticleSystem>();
                if (effect != null)
                {
                    effect.Play();
                }

                onRackBuy.Invoke();
            }
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = nonBuyedRack;
            GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("Enviroment");
            rackCollider.enabled = false;
        }
    }
}
