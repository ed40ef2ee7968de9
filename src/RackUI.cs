/*
 * Drives the UI for one rack. That covers a shared upgrade panel and a shared buy panel, both
 * found under the object tagged "UpgradeAndBuyRackPanels", plus the player's rack info display
 * showing the product sprite and fill count. Interract toggles the buy panel for an unbought rack
 * and the upgrade panel for a bought one. Each Create method moves the shared panel next to this
 * rack, fills its localized texts, and rebinds its button so a click acts on this rack.
 * Interaction is allowed only in a Walk-type state, and each check also pushes this rack's count
 * into the player's info display.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

public class RackUI : InterractObject
{
    #region Values and prefabs

    /// <summary>
    /// The last info display passed to UpdateUIInfo. UpdateInfo writes to it, and
    /// GetContextRackInfo falls back on it when the player context has none.
    /// </summary>
    private RackInfoActiveSwicher playerUIInfo;

    private ProductsInformation productsInfo;

    //Панели уровня
    private GameObject UpgradePanel;
    //Панель покупки
    private GameObject BuyRackPanel;
    //Стеллаж на котором построен скрипт
    private Rack rack;

    /// <summary>
    /// Not assigned anywhere in this class; the player's states are read through
    /// CurrentPlayerInterractContext.
    /// </summary>
    private PlayerJobStates playerJobStates;

    #endregion

    #region Localization

    private LocalizedString localStringRackName;
    private LocalizedString localStringCost;
    private LocalizedString localStringLVL;
    private LocalizedString localStringMarketScore;
    private LocalizedString localStringMaxLevel;
    private LocalizedString localStringProductCost;

    #endregion

    private void Start()
    {
        //Инициалиация панелей
        rack = GetComponent<Rack>();
        // Both panels are reached by fixed child paths: the first child's first child for the
        // upgrade panel and the second child's first child for the buy panel. Every RackUI shares
        // the same two objects.
        UpgradePanel = GameObject.FindGameObjectWithTag("UpgradeAndBuyRackPanels").transform.GetChild(0).GetChild(0).gameObject;
        BuyRackPanel = GameObject.FindGameObjectWithTag("UpgradeAndBuyRackPanels").transform.GetChild(1).GetChild(0).gameObject;

        productsInfo = GameObject.FindGameObjectWithTag("ProductsInfo").GetComponent<ProductsInformation>();

        // The localized strings exist only after Start, so the Create and Check methods depend on
        // Start having run.
        loadLocalization();
    }

    private void loadLocalization()
    {
        //Инициализация переменных для текстовых объектов
        localStringRackName = new LocalizedString("Rack", "fruitRackKey");
        localStringCost = new LocalizedString("UI", "costKey");
        localStringMarketScore = new LocalizedString("UI", "marketScoreKey");
        localStringLVL = new LocalizedString("UI", "rackLVLKey");
        localStringMaxLevel = new LocalizedString("UI", "maxLevelKey");
        localStringProductCost = new LocalizedString("UI", "productCostKey");

        // Argument arrays are sized for the values written later: one for each cost, two for the
        // level text (current and next), one for the product cost multiplier.
        localStringCost.Arguments = new object[] { 0 };
        localStringLVL.Arguments = new object[] { 1, 1 };
        localStringMarketScore.Arguments = new object[] { 0 };
        localStringProductCost.Arguments = new object[] { 0 };
    }

    #region CreateRackPanel

    /// <summary>
    /// Создает Локальный UI стеллажа и вставляет в него значения
    /// </summary>
    /// <param name="rack"></param>
    public void CreateRackPanel(Rack rack, bool upgradePanelActive)
    {
        // Passing false only hides the panel and fills nothing, which is how LeaveInterract and
        // the toggle in Interract close it.
        if (!upgradePanelActive)
        {
            UpgradePanel.SetActive(false);
            return;
        }

        UpgradePanel.SetActive(true);

        // Half the sprite width places the panel at the rack's right edge when the rack's pivot is
        // centered. The RectTransform's rect.x is its left edge relative to the pivot, so negating
        // it adds a rightward offset of a twentieth of that distance. The panel also sits 2 units
        // above the rack.
        UpgradePanel.transform.position =
            new Vector2(transform.position.x + rack.GetComponent<SpriteRenderer>().bounds.size.x / 2 + (-UpgradePanel.GetComponent<RectTransform>().rect.x/20), transform.position.y +2);

        //Текстовое поле названия продукта
        TextMeshProUGUI rackNameText = UpgradePanel.transform.GetChild(1).GetComponent<TextMeshProUGUI>();

        localStringRackName.TableReference = "Rack";

        localStringRackName.TableEntryReference = rack.RackName;

        rackNameText.text = localStringRackName.GetLocalizedString();

        //Текст уровня стеллажа
        TextMeshProUGUI rackLVL = UpgradePanel.transform.GetChild(2).GetComponent<TextMeshProUGUI>();

        // The level text shows the current level and the next one, for example 2 and 3.
        localStringLVL.Arguments[0] = rack.RackUpgradeing.RackLevel;
        localStringLVL.Arguments[1] = rack.RackUpgradeing.RackLevel + 1; 

        rackLVL.text = localStringLVL.GetLocalizedString();

        //Текст цены продукта
        TextMeshProUGUI productCost = UpgradePanel.transform.GetChild(3).GetComponent<TextMeshProUGUI>();

        // Shows the price multiplier the next level would give, matching ProductCost's formula. At
        // level 1 this is 0.75 + 2 × 0.25 = 1.25.
        localStringProductCost.Arguments[0] = 0.75f + ((rack.RackUpgradeing.RackLevel + 1) * 0.25f);

        productCost.text = localStringProductCost.GetLocalizedString();
        //Текст цены улучшения
        TextMeshProUGUI UpgradeCostText = UpgradePanel.transform.GetChild(4).GetComponent<TextMeshProUGUI>();

        // The upgrade cost is RackPrice × (RackPriceMultiply × RackLevel), truncated to an int.
        // For example, a price of 100, a multiplier of 1.5 and level 2 give 300. Once the next
        // level would exceed MaxRackLevel, the max-level text is shown instead.
        if ((rack.RackUpgradeing.RackLevel + 1) <= rack.RackUpgradeing.MaxRackLevel)
        {
            localStringCost.Arguments[0] = (int)(rack.RackUpgradeing.RackPrice * (rack.RackUpgradeing.RackPriceMultiply * rack.RackUpgradeing.RackLevel));

            UpgradeCostText.text = localStringCost.GetLocalizedString();
        }
        else
        {
            UpgradeCostText.text = localStringMaxLevel.GetLocalizedString();
        }

        //Event trigger кнопки
        EventTrigger ButtonTrigger = UpgradePanel.transform.GetChild(5).GetComponent<EventTrigger>();

        // The panel is shared, so the old listeners must be cleared. Otherwise a click would also
        // upgrade every rack that opened this panel before.
        ButtonTrigger.triggers.Clear();

        EventTrigger.Entry newEntry = new EventTrigger.Entry();

        newEntry.eventID = EventTriggerType.PointerClick;

        // The lambdas capture the rack parameter, so the click acts on the rack the panel was last
        // built for.
        newEntry.callback.AddListener((data) => { rack.RackUpgradeing.UpgradeRackLevel(); });
        newEntry.callback.AddListener((data) => { UpgradePanel.SetActive(false); });

        ButtonTrigger.triggers.Add(newEntry);
    }

    #endregion

    public override void Interract()
    {
        if (!rack.RackUpgradeing.RackBuyed)
        {
            // The panel's current active state acts as the toggle: an open panel is closed and a
            // closed one is built and shown.
            CreateBuyRackPanel(rack, !BuyRackPanel.activeSelf);
        }
        else
        {
            CreateRackPanel(rack, !UpgradePanel.activeSelf);
        }
    }

    public override bool CheckInterractable()
    {
        PlayerInterract context = CurrentPlayerInterractContext;
        if (context == null || context.PlayerJobStates == null)
        {
            return false;
        }

        // The player's info display is refreshed on every interactability check for a bought rack,
        // even when the state check below rejects the interaction.
        if (rack.RackUpgradeing.RackBuyed)
        {
            UpdateUIInfo(context.RackInfo );
        }

        if (context.PlayerJobStates.CurrentState.StateType == PlayerStateType.Walk)
        {
            return true;
        }
        return false;
    }

    public override void LeaveTrigger()
    {
        // Only bought racks are ever put into the info display, so only they need removing.
        if (rack.RackUpgradeing.RackBuyed)
        {
            RackInfoActiveSwicher targetInfo = GetContextRackInfo();
            if (targetInfo != null)
            {
                targetInfo.DeleteInfoObject(gameObject);
            }
        }
    }

    public override void LeaveInterract()
    {
        if (!rack.RackUpgradeing.RackBuyed)
        {
            CreateBuyRackPanel(rack, false);
        }
        else
        {
            RackInfoActiveSwicher targetInfo = GetContextRackInfo();
            if (targetInfo != null)
            {
                targetInfo.DeleteInfoObject(gameObject);
            }
            // Ending the interaction with a bought rack also closes the upgrade panel, which
            // LeaveTrigger does not do.
            CreateRackPanel(rack, false);
        }
    }

    #region Buy and info

    public void CreateBuyRackPanel(Rack rack, bool BuyPanelActive)
    {
        if (!BuyPanelActive)
        {
            BuyRackPanel.SetActive(false);
            return;
        }

        BuyRackPanel.SetActive(true);

        BuyRackPanel.transform.position =
            new Vector2(transform.position.x + rack.GetComponent<SpriteRenderer>().bounds.size.x / 2 + (-BuyRackPanel.GetComponent<RectTransform>().rect.x / 20), transform.position.y);

        //Текстовое поле названия продукта
        TextMeshProUGUI rackNameText = BuyRackPanel.transform.GetChild(1).GetComponent<TextMeshProUGUI>();

        localStringRackName.TableReference = "Rack";

        localStringRackName.TableEntryReference = rack.RackName;

        rackNameText.text = localStringRackName.GetLocalizedString();

        //Текст цены
        TextMeshProUGUI RackCost = BuyRackPanel.transform.GetChild(3).GetComponent<TextMeshProUGUI>();

        // The buy panel shows the raw RackPrice, with no level multiplier.
        localStringCost.Arguments[0] = rack.RackUpgradeing.RackPrice;

        RackCost.text = localStringCost.GetLocalizedString();
        //Спрайт стеллажа
        BuyRackPanel.transform.GetChild(4).GetComponent<Image>().sprite = rack.RackProducts.FullProductsRackSprite;

        //Event trigger кнопки
        EventTrigger ButtonTrigger = BuyRackPanel.transform.GetChild(5).GetComponent<EventTrigger>();

        // Clearing is needed for the same reason as on the upgrade panel: the buy button is shared
        // by all racks.
        ButtonTrigger.triggers.Clear();

        EventTrigger.Entry newEntry = new EventTrigger.Entry();

        newEntry.eventID = EventTriggerType.PointerClick;

        newEntry.callback.AddListener((data) => { rack.RackUpgradeing.BuyRack(); });
        newEntry.callback.AddListener((data) => { BuyRackPanel.SetActive(false); });

        ButtonTrigger.triggers.Add(newEntry);
    }

    /// <summary>
    /// Обновление информации в RackInfoUI
    /// </summary>
    public void UpdateUIInfo()
    {
        UpdateUIInfo(playerUIInfo);
    }

    public void UpdateUIInfo(RackInfoActiveSwicher targetInfo)
    {
        if (targetInfo == null)
        {
            return;
        }

        playerUIInfo = targetInfo;

        // Marks this rack's object as the display's selected object, which UpdateInfo later
        // compares against.
        targetInfo.SetInfoObject(gameObject);

        //замена спрайта продукта
        targetInfo.transform.GetChild(0)
                 .GetChild(0)
                 .GetComponent<Image>()
                 .sprite = productsInfo.Products[(int)rack.RackProducts.ProductType].ProductTypeSprite;

        targetInfo.transform.GetChild(0)
                 .GetChild(1)
                 .GetComponent<TextMeshProUGUI>()
                 .text = rack.RackProducts.ProductsInRack.ToString() + "/" + rack.RackProducts.MaxProductsInRack.ToString();
    }

    /// <summary>
    /// Update UI
    /// </summary>
    public void UpdateInfo(Rack UpdatedRack)//обновление UI
    {
        if (playerUIInfo == null)
        {
            return;
        }

        // Updates for a rack other than the one selected in the display are ignored. The displayed
        // values come from this component's own rack; RackProductsInfo passes its sibling Rack, so
        // the two match.
        if (playerUIInfo.SelectedInfoObject != null && UpdatedRack != playerUIInfo.SelectedInfoObject.GetComponent<Rack>())
        {
            return;
        }

        //замена спрайта продукта
        playerUIInfo.transform.GetChild(0)
                 .GetChild(0)
                 .GetComponent<Image>()
                 .sprite = productsInfo.Products[(int)rack.RackProducts.ProductType].ProductTypeSprite;
        //Замена текста объекта
        playerUIInfo.transform.GetChild(0)
                 .GetChild(1)
                 .GetComponent<TextMeshProUGUI>()
                 .text = rack.RackProducts.ProductsInRack.ToString() + "/" + rack.RackProducts.MaxProductsInRack.ToString();
    }
    #endregion
    /// <summary>
    /// Prefers the info display from the current player context and falls back to the last one
    /// stored in playerUIInfo.
    /// </summary>
    private RackInfoActiveSwicher GetContextRackInfo()
    {
        PlayerInterract context = CurrentPlayerInterractContext;
        if (context != null && context.RackInfo != null)
        {
            return context.RackInfo;
        }

        return playerUIInfo;
    }
}
