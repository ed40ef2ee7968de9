/*
 * Builds the market scene and the menu scene in code, as the game objects, assets and event wiring
 * those scenes hold. Build first makes the ScriptableObject assets (player states, item database
 * entries, product infos), then the player, camera, UI, market systems, tutorial, co-op and save
 * objects. Each object is made by the small factories at the bottom, and each serialized field is
 * filled by a chained Set call that names the field. Every reference passed to Set must already
 * exist. Where two objects point at each other, the later one is created first and the earlier one
 * gets its field in a second Set call. BuildMenu is independent and only lays out the menu buyers
 * and their paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

// What the Unity editor's scenes hold: the objects, their serialized fields and their event wirings.
// The market scene is as small as lets every job of the game run; the menu scene has only its buyers.
public static class MarketScene
{
    /// <summary>
    /// Enum.GetValues returns members ordered by their underlying value, so Skip(1) drops the
    /// lowest one, which Build treats as the "None" product at slot 0. The products array is
    /// indexed by (int)type, so each remaining member's value must lie between 1 and Types.Length.
    /// </summary>
    private static readonly ProductType[] Types = ((ProductType[])Enum.GetValues(typeof(ProductType))).Skip(1).ToArray();

    /// <summary>
    /// Runs top to bottom in one pass. Later sections read locals made by earlier ones, so moving a
    /// block above the objects it references breaks the wiring.
    /// </summary>
    public static void Build()
    {
        // Assets: player states, products, items.
        PlayerState normal = State("NormalState", PlayerStateType.Walk, true, false, true, true);
        PlayerState wait = State("WaitState", PlayerStateType.Wait, false, false, false, false);
        PlayerState washing = State("WashingState", PlayerStateType.Wash, true, true, false, false, "Wash");
        PlayerState carry = State("CarryState", PlayerStateType.Carry, true, false, false, true, "Carry");
        // Supply reuses the Wait state type but plays its own "Supply" animation. Wait has no
        // animation name.
        PlayerState supply = State("SupplyState", PlayerStateType.Wait, false, false, false, false, "Supply");
        PlayerState cashbox = State("CashboxState", PlayerStateType.CashboxWork, false, false, true, false);

        ItemDatabase database = Asset<ItemDatabase>("ItemDatabase");
        // The dropped-box prefab is shared: every box item uses it as its prefab, and the co-op
        // box sync gets it later.
        GameObject boxDroppedPrefab = Host.Prefab(Obj("BoxDropped", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D)));
        BoxDropped boxDropped = boxDroppedPrefab.AddComponent<BoxDropped>().Set("playerCarryState", carry).Set("initOnPlay", true);
        // The interaction's event calls PickupBox on the BoxDropped of the same prefab, so picking
        // up acts on the box that was interacted with.
        boxDroppedPrefab.AddComponent<BoxInterract>().Set("carryState", carry).Set("onInterract", On(boxDropped.PickupBox));
        // It is registered under a resource path, as well as being referenced directly.
        Host.RegisterResource("Prefabs/BoxDropped", boxDroppedPrefab);

        GameObject mopDroppedPrefab = Host.Prefab(Obj("MopDropped", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D)));
        mopDroppedPrefab.GetComponent<SpriteRenderer>().sprite = Sprite("mop");
        // The mop item takes id 0 in the database. Any later Item call with the same id would
        // replace it.
        MopItemSO mopItem = Item<MopItemSO>("Mop", 0, database, Sprite("mop"), mopDroppedPrefab);
        // The same mop item is handed to the mop storage further down, so the dropped mop and the
        // stored mop refer to one item asset.
        mopDroppedPrefab.AddComponent<MopDropped>().Set("timeToReturn", 10).Set("mopItem", mopItem);

        // There is one slot per product type plus slot 0, which holds the "None" info.
        ProductInfo[] products = new ProductInfo[Types.Length + 1];
        products[0] = Asset<ProductInfo>("None");
        foreach (ProductType type in Types)
        {
            // Asset and sprite names come from the enum member's name, so renaming a member
            // changes every name built here.
            ProductInfo info = Asset<ProductInfo>(type + " info");
            info.ProductTypeName = type.ToString();
            info.ProductTypeSprite = Sprite(type + " icon");
            info.BoxProductTypeSprite = Sprite(type + " box");
            info.CostProductType = 5f;
            // The box item's id is the type's numeric value, so each type's box lands at that
            // index of the item database.
            info.itemSO = Item<ItemBoxSO>(type + " box", (int)type, database, info.BoxProductTypeSprite, boxDroppedPrefab);
            info.itemSO.type = type;
            // Every type gets two variants, A at cost 10 and B at cost 14. The second number sets
            // the colour split in Product.
            info.Products = new[] { Product(type, "A", 10f, 0.2f), Product(type, "B", 14f, 0.6f) };
            products[(int)type] = info;
        }

        // The player and the camera.
        GameObject player = Obj("Player", null, 0, -4, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource));
        // Player is the tag set on the player object.
        player.tag = "Player";
        player.GetComponent<SpriteRenderer>().sprite = Sprite("player");
        GameObject camera = Obj("Main Camera", null, 0, -4);
        // The camera is moved after Obj so it sits at z = -10 in front of the 2D scene, while
        // keeping the player's x and y of (0, -4).
        camera.transform.position = new Vector3(0, -4, -10);
        // Both the follow target and the focus start as the player. The tutorial later moves the
        // focus to the tutorial buyer.
        CameraTransform cameraTransform = camera.AddComponent<CameraTransform>().Set("PlayerTransform", player.transform).Set("FocusTransform", player.transform);

        // The UI.
        Transform canvas = Obj("Canvas", null).transform;
        MoneyUI moneyUI = Obj("Money", canvas).AddComponent<MoneyUI>();
        // The field takes an array, so a single text is wrapped in a one-element array.
        moneyUI.Set("MoneyText", new[] { Text("MoneyText", moneyUI.transform) });
        // The day label text is looked up through the "UI" table with the key "dayKey".
        GameTimeUI timeUI = Obj("Clock", canvas).AddComponent<GameTimeUI>()
            .Set("dayText", Text("DayText", canvas)).Set("timeText", Text("TimeText", canvas))
            .Set("localStringDay", new LocalizedString("UI", "dayKey"));

        GameObject inventoryObject = Obj("InventoryUI", canvas);
        // InventoryUI is the tag set on this object.
        inventoryObject.tag = "InventoryUI";
        Image inventoryItem = Image("InventoryItem", inventoryObject.transform);
        TextMeshProUGUI inventoryCount = Text("InventoryCount", inventoryObject.transform);
        InventoryUI inventoryUI = inventoryObject.AddComponent<InventoryUI>().Set("itemImage", inventoryItem).Set("countText", inventoryCount);
        // The item image and count are wired first and then hidden, so they start invisible.
        inventoryItem.gameObject.SetActive(false);
        inventoryCount.gameObject.SetActive(false);

        RackInfoActiveSwicher rackInfo = Obj("RackInfo", canvas).AddComponent<RackInfoActiveSwicher>();
        GameObject rackInfoPanel = Obj("RackInfoPanel", rackInfo.transform);
        Image("RackInfoImage", rackInfoPanel.transform);
        Text("RackInfoText", rackInfoPanel.transform);
        // The panel is created active so its children can be added, and is hidden afterwards.
        rackInfoPanel.SetActive(false);

        GameObject rackPanels = Obj("UpgradeAndBuyRackPanels", canvas);
        rackPanels.tag = "UpgradeAndBuyRackPanels";
        // Each panel gets one text per name in the array. The Upgrade panel passes four names and
        // the Buy panel three, which decides which one also gets an image in RackPanel.
        RackPanel(rackPanels.transform, "Upgrade", new[] { "UpgradeRackName", "UpgradeRackLevel", "UpgradeProductCost", "UpgradeCost" }, "UpgradeRackButton");
        RackPanel(rackPanels.transform, "Buy", new[] { "BuyRackName", "BuyRackTitle", "BuyRackCost" }, "BuyRackButton");

        PanelsScreenBlocks blocks = Obj("PanelsScreenBlocks", canvas).AddComponent<PanelsScreenBlocks>();
        GameObject storagePanel = Obj("StoragePanel", canvas);
        BlockPanel storageBlock = storagePanel.AddComponent<BlockPanel>().Set("panel", storagePanel);
        Transform cells = Obj("StorageCells", storagePanel.transform).transform;
        GameObject takePanel = Obj("TakePanel", storagePanel.transform);
        BlockPanel takeBlock = takePanel.AddComponent<BlockPanel>().Set("panel", takePanel);
        Slider slider = Obj("TakeSlider", takePanel.transform).AddComponent<Slider>();
        // The storage cell template is a separate root object with its image, name, count and
        // button children. The storage UI receives it as boxCellObject.
        GameObject cell = Host.Prefab(Obj("BoxCell", null));
        cell.tag = "BoxCell";
        Image("BoxCellImage", cell.transform);
        Text("BoxCellName", cell.transform);
        Text("BoxCellCount", cell.transform);
        Obj("BoxCellButton", cell.transform);
        // The storage UI gets its panels, cell template, slider and take-panel texts here. Its
        // links to the catalogue, storage and player jobs are added after those objects exist.
        BoxStorageUI storageUI = Obj("StorageUI", canvas).AddComponent<BoxStorageUI>()
            .Set("BoxStoragePanel", storagePanel).Set("cellsParent", cells).Set("boxCellObject", cell)
            .Set("productTakeSlider", slider).Set("productTakePanel", takePanel)
            .Set("CountText", Text("TakeCount", takePanel.transform)).Set("productNameText", Text("TakeProductName", takePanel.transform))
            .Set("productImage", Image("TakeProductImage", takePanel.transform)).Set("productTakeBlockPanel", takeBlock);
        Button takeButton = Button("TakeButton", takePanel.transform);
        // The take panel sits inside the storage panel. Hiding the storage panel as well keeps the
        // whole storage UI closed at start.
        takePanel.SetActive(false);
        storagePanel.SetActive(false);

        Transform taxesUI = Obj("TaxesUI", canvas).transform;
        TextMeshProUGUI[] taxTexts = { Text("ElectricityTax", taxesUI), Text("RentTax", taxesUI) };
        Button payElectricity = Button("PayElectricity", taxesUI);
        Button payRent = Button("PayRent", taxesUI);

        GameObject endDayPanel = Obj("EndDayPanel", canvas);
        Button startNewDay = Button("StartNewDay", endDayPanel.transform);
        // The end-of-day texts are chosen by the keys passed as separate fields, for the end of
        // day, buyers still in the market, and day not over.
        Time_end_day endDay = endDayPanel.AddComponent<Time_end_day>()
            .Set("EndDayButton", startNewDay.gameObject).Set("EndDayText", Text("EndDayText", endDayPanel.transform))
            .Set("endDayLocalString", new LocalizedString("UI", "")).Set("endDayKey", "endDayKey")
            .Set("buyerInMarketKey", "buyersInMarketKey").Set("dayIsNotOverKey", "dayIsNotOverKey");
        endDayPanel.SetActive(false);
        // This button opens the end-of-day panel on demand. Its listeners are added once the game
        // time exists.
        Button dayButton = Button("DayButton", canvas);

        Transform statisticsUI = Obj("StatisticsUI", canvas).transform;
        // Each statistic gets its own text. The field names are kept as spelled on the component.
        MarketStatisticsUI statistics = statisticsUI.gameObject.AddComponent<MarketStatisticsUI>()
            .Set("renevue_text", Text("Revenue", statisticsUI)).Set("rackSpending_text", Text("RackSpending", statisticsUI))
            .Set("RackUpgradeSpending_text", Text("RackUpgradeSpending", statisticsUI)).Set("SupplySpending_text", Text("SupplySpending", statisticsUI))
            .Set("TotalRenevue_text", Text("TotalRevenue", statisticsUI));

        GameObject cashierPanel = Obj("CashierPanel", canvas);
        Transform productsArea = Obj("ProductsArea", cashierPanel.transform).transform;
        GameObject codePanel = Obj("CodePanel", cashierPanel.transform);
        Image code = Image("Code", codePanel.transform);
        code.sprite = Sprite("barcode");
        // The barcode mover is made before the conveyor, so its conveer field is filled after the
        // conveyor is created.
        ProductMover codeMove = code.gameObject.AddComponent<ProductMover>();
        // A click on the barcode image calls CheckCode through an EventTrigger, not a Button.
        Click(code.gameObject, codeMove.CheckCode);
        codePanel.SetActive(false);
        cashierPanel.SetActive(false);
        GameObject productPrefab = Host.Prefab(Obj("Product", null, 0, 0, typeof(Image), typeof(Rigidbody2D)));
        // Every product spawned from this prefab responds to a click with its own ScanProduct.
        Click(productPrefab, productPrefab.AddComponent<ProductInConveer>().ScanProduct);

        GameObject natificationPrefab = Host.Prefab(Obj("Natification", null, 0, 0, typeof(TextMeshProUGUI)));
        Transform natifications = Obj("Natifications", canvas).transform;
        // The notification system instantiates from the prefab under the Natifications parent.
        Obj("NatificationSystem", canvas).AddComponent<NatificationSystem>().Set("natificationPrefab", natificationPrefab).Set("natificationParent", natifications);
        GameObject gameoverPanel = Obj("GameoverPanel", canvas);
        // The label's text is set to the key string itself.
        Text("GameoverText", gameoverPanel.transform, "gameoverKey");
        gameoverPanel.SetActive(false);
        GameObject loadingScreen = Obj("LoadingScreen", canvas);
        // The loading screen stays active. The game initialization event hides it later.
        Text("LoadingText", loadingScreen.transform, "loadingKey");

        GameObject console = Obj("ErrorConsole", canvas);
        GameObject consolePanel = Obj("ErrorConsolePanel", console.transform);
        RuntimeErrorConsoleUI consoleUI = console.AddComponent<RuntimeErrorConsoleUI>().Set("root", consolePanel).Set("outputText", Text("ErrorConsoleText", consolePanel.transform));
        // The clear button calls Clear on the console's own component.
        OnClick(Button("ErrorConsoleClear", consolePanel.transform), consoleUI.Clear);

        // The player's walk and energy UI.
        GameObject walkUI = Obj("WalkUI", canvas);
        GameObject energyUI = Obj("EnergyUI", canvas);
        Slider energySlider = Obj("EnergySlider", energyUI.transform).AddComponent<Slider>();
        // The energy UI starts hidden. PlayerUI receives both the panel and its slider.
        energyUI.SetActive(false);

        GameObject tutorialPanel = Obj("TutorialPanel", canvas);
        tutorialPanel.SetActive(false);

        // The market.
        GameObject moneyObject = Obj("MoneyManager", null, 0, 0, typeof(AudioSource));
        // The game starts with 1000 money, shown with a '$' sign. A money clip plays through this
        // object's own AudioSource.
        MoneyManager money = moneyObject.AddComponent<MoneyManager>().Set("money", 1000f).Set("moneyChar", '$').Set("moneyUI", moneyUI)
            .Set("UIAU", moneyObject.GetComponent<AudioSource>()).Set("ChangeMoneyClip", new AudioClip { name = "money" });
        GameObject productsInfo = Obj("ProductsInformation", null);
        // ProductsInfo is the tag set on this object.
        productsInfo.tag = "ProductsInfo";
        ProductsInformation catalogue = productsInfo.AddComponent<ProductsInformation>().Set("products", products);

        Transform rackParent = Obj("Racks", null).transform;
        rackParent.gameObject.AddComponent<RackDataLoader>();
        Transform decorations = Obj("Decorations", null).transform;
        // The plant decoration needs a score of 300, the same as the meat rack.
        Obj("Plant", decorations, 6, 4, typeof(SpriteRenderer)).AddComponent<MarketDecoration>().Set("neededScoreToOpen", 300).Set("decorationSprite", Sprite("plant"));

        Transform paths = Obj("BuyerPaths", null).transform;
        // BuyerPathsParent is the tag set on the paths parent.
        paths.gameObject.tag = "BuyerPathsParent";
        WalkPath[] path = new WalkPath[6];
        // Each row is the (x, y) of one path point, in path index order, so row 0 is path 0.
        float[,] spots = { { -2, -6 }, { 0, -3 }, { -4, 0 }, { 0, 2 }, { 4, 0 }, { 6, -3 } };
        for (int i = 0; i < path.Length; i++)
        {
            // Each path's pathId is its index in the array. SetPaths relies on that index for its
            // tables.
            path[i] = Obj("Path" + i, paths, spots[i, 0], spots[i, 1]).AddComponent<WalkPath>().Set("pathId", i);
        }

        GameObject taxes = Obj("Taxes", null);
        TaxUI taxUI = taxes.AddComponent<TaxUI>().Set("taxTexts", taxTexts);
        TaxContainer taxContainer = taxes.AddComponent<TaxContainer>();
        TaxManager taxManager = Obj("TaxManager", null).AddComponent<TaxManager>().Set("taxContainer", taxContainer).Set("taxUI", taxUI).Set("moneyManager", money);
        // Electricity starts active. The rent adder has no active flag here and is unlocked by
        // buying the vegetables rack.
        Obj("ElectricityTaxAdder", null).AddComponent<TaxAdderObject>().Set("taxType", TaxType.electricity).Set("taxAddAmount", 50f).Set("taxActive", true);
        TaxAdderObject rentTax = Obj("RentTaxAdder", null).AddComponent<TaxAdderObject>().Set("taxType", TaxType.rent).Set("taxAddAmount", 100f);

        // The third-to-last argument is the score needed to unlock: 0 for vegetables and milk, 300
        // for meat. The last argument is the rack's on-buy event.
        Rack vegetables = Rack(rackParent, "VegetablesRack", ProductType.Vegetables, -4, 3, 0, supply, products, On(rentTax.UnlockTax));
        // On() with no calls gives an empty event, so buying the milk rack triggers nothing extra.
        Rack milk = Rack(rackParent, "MilkRack", ProductType.Milk, 0, 5, 0, supply, products, On());
        // Buying the meat rack unlocks path 4, the aisle that SetPaths marks as blocked.
        Rack meat = Rack(rackParent, "MeatRack", ProductType.Meat, 4, 3, 300, supply, products, On(path[4].UnlockPath));
        SetPaths(path, vegetables, milk, meat);

        GameObject buyer1 = BuyerPrefab("Buyer", typeof(BuyerWalk));
        GameObject buyer2 = BuyerPrefab("Buyer2", typeof(BuyerWalk));
        // The tutorial buyer is kept apart from the regular presets and is only passed as the
        // spawner's TutorialBuyer.
        GameObject tutorialBuyer = BuyerPrefab("TutorialBuyer", typeof(TutorialBuyer));
        tutorialBuyer.tag = "TutorialBuyer";
        // Buyers spawn every 10, with a minimum of 5 and a multiplier of 1, choosing from the two
        // regular presets.
        BuyerSpawner spawner = Obj("BuyerSpawner", null).AddComponent<BuyerSpawner>()
            .Set("buyerSpawnPoint", Obj("BuyerSpawnPoint", null, -2, -7).transform).Set("timeToSpawn", 10).Set("timeMultiplyer", 1f)
            .Set("minTimeToSpawn", 5).Set("BuyerPresets", new[] { buyer1, buyer2 }).Set("TutorialBuyer", tutorialBuyer);

        Market market = Obj("Market", null).AddComponent<Market>().Set("rackParent", rackParent).Set("DecorationsParent", decorations).Set("buyerSpawer", spawner);
        Obj("MarketProductManager", null).AddComponent<MarketProductManager>().Set("RackParentTranform", rackParent);

        GameObject dirtPrefab = Host.Prefab(Obj("Dirt", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D)));
        dirtPrefab.tag = "Dirt";
        // The wash clip carries only a name and no audio data.
        dirtPrefab.AddComponent<Dirt>().Set("WashClip", new AudioClip { name = "wash" });
        Transform dirtParent = Obj("DirtSpawns", null).transform;
        float[,] dirtSpots = { { -3, -2 }, { 2, -2 }, { -2, 0 }, { 3, -1 } };
        DirtSpawn[] dirtSpawns = new DirtSpawn[4];
        for (int i = 0; i < dirtSpawns.Length; i++)
        {
            // Each spawn calls Sprite again, so every spawn point gets its own two sprite objects
            // for the puddle and the stain.
            dirtSpawns[i] = Obj("DirtSpawn" + i, dirtParent, dirtSpots[i, 0], dirtSpots[i, 1]).AddComponent<DirtSpawn>()
                .Set("DirtPrefab", dirtPrefab).Set("DirtSprites", new[] { Sprite("dirt puddle"), Sprite("dirt stain") });
        }
        // Dirt appears every 30. The three notification assets are named after their localization
        // keys, matching the 50, 75 and 100 field names.
        DirtSpawner dirtSpawner = Obj("DirtSpawner", null).AddComponent<DirtSpawner>()
            .Set("dirtSpawns", dirtSpawns).Set("timeToSpawnDirt", 30).Set("buyerSpawner", spawner)
            .Set("marketDirtContamination50", Natification("dirt50Key")).Set("marketDirtContamination75", Natification("dirt75Key"))
            .Set("marketDirtContamination100", Natification("dirt100Key"));

        GameObject conveerObject = Obj("Conveer", null, 6, -5);
        ParticleSystem moneyParticle = Obj("MoneyParticle", conveerObject.transform).AddComponent<ParticleSystem>();
        // The product spawn area and the spawn position are the same transform. The dirt spawner
        // is passed as the conveyor's dirt counter.
        Conveer conveer = conveerObject.AddComponent<Conveer>().Set("ProductPrefab", productPrefab).Set("ProductSpawnArea", productsArea)
            .Set("SpawnPosition", productsArea).Set("codeImg", code).Set("codePanel", codePanel).Set("MoneyParticle", moneyParticle)
            .Set("codeMove", codeMove).Set("money", money).Set("dirtCounter", dirtSpawner);
        // This closes the two-way link: the conveyor needed the mover first, and now the mover
        // gets the conveyor.
        codeMove.Set("conveer", conveer);
        Obj("Cashbox", null, 7, -4, typeof(BoxCollider2D)).AddComponent<CashierJobObject>()
            .Set("conveer", conveer).Set("cashboxState", cashbox).Set("cashierPanel", cashierPanel);

        // The clock starts at dayStartTime, so the first day begins at its start. The day runs
        // from 480 to 1200 at a speed of 5.
        GameTime gameTime = Obj("GameTime", null).AddComponent<GameTime>().Set("time", 480).Set("timeSpeed", 5f).Set("dayStartTime", 480)
            .Set("dayEndTime", 1200).Set("UI", timeUI).Set("DayEnded", endDay);
        MarketStats marketStats = Obj("MarketStats", null).AddComponent<MarketStats>().Set("MarketStatisticsUI", statistics);
        // The market closes at the day's end: no new buyers or dirt until the player starts the next day.
        endDay.Set("Spawner", spawner).Set("gameTime", gameTime).Set("EndDayEvent", On(marketStats.EndDayStatistics, spawner.StopSpawning,
            dirtSpawner.StopSpawning, () => endDayPanel.SetActive(true), endDay.CheckButtonEnable));
        // The day button opens the end panel and then rechecks whether the start-new-day button
        // may be used.
        OnClick(dayButton, () => endDayPanel.SetActive(true), endDay.CheckButtonEnable);
        // Starting a new day adds a tax day, restarts the clock, restarts buyer and dirt spawning,
        // rechecks the button and closes the panel, with the listeners added in that order.
        OnClick(startNewDay, taxManager.AddTaxDay, gameTime.StartNewDay, spawner.StartSpawning, dirtSpawner.StartSpawning,
            endDay.CheckButtonEnable, () => endDayPanel.SetActive(false));
        // The tax type's numeric value is passed as an int, so the enum values must match the
        // indices PayTax expects.
        OnClick(payElectricity, () => taxManager.PayTax((int)TaxType.electricity));
        OnClick(payRent, () => taxManager.PayTax((int)TaxType.rent));

        // The player's scripts, now that what they point at exists.
        PlayerAnimation playerAnimation = player.AddComponent<PlayerAnimation>();
        PlayerUI playerUI = player.AddComponent<PlayerUI>().Set("walkUI", walkUI).Set("energySlider", energySlider).Set("EnergyUI", energyUI)
            .Set("energySpendParticle", Obj("EnergySpendParticle", player.transform).AddComponent<ParticleSystem>());
        // The player starts in the normal state. Carry, supply and cashbox states are not given
        // here; the box controller, racks and cashbox hold them.
        PlayerJobStates jobStates = player.AddComponent<PlayerJobStates>().Set("playerAnimation", playerAnimation).Set("UI", playerUI)
            .Set("CurrentState", normal).Set("WaitState", wait).Set("NormalState", normal).Set("WashingState", washing);
        player.AddComponent<PlayerInterract>().Set("rackInfo", rackInfo).Set("playerJobStates", jobStates);
        // Inventory's database is a plain field, so it is assigned directly instead of through
        // Set.
        player.AddComponent<Inventory>().database = database;
        // The player can carry up to 5 boxes.
        player.AddComponent<PlayerCharacteristics>().Set("MaxBoxPortability", 5);
        GameObject boxPrefab = Host.Prefab(Obj("Box", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D)));
        // The carried-box prefab and the dropped-box prefab both point at the same carry state
        // asset.
        boxPrefab.AddComponent<Box>().Set("playerCarryState", carry);
        BoxPlayerController boxPlayer = player.AddComponent<BoxPlayerController>().Set("BoxPrefab", boxPrefab).Set("CarryState", carry)
            .Set("NormalState", normal).Set("productInfo", catalogue).Set("playerJob", jobStates).Set("playerUIInfo", rackInfo).Set("inventoryUI", inventoryUI);
        Obj("PlayerDataLoader", null).AddComponent<PlayerDataLoader>().Set("player", player).Set("playerCamera", camera);

        // Closing the storage panel returns the player to the normal state. This waited until the
        // job states existed.
        storageBlock.Set("closeEvent", On(jobStates.SetNormalState));
        // The storage starts with 12 vegetables, 12 milk and 6 meat, with the number given first
        // in each ProductAmount.
        BoxStorage storage = Obj("Storage", null, -8, -4, typeof(BoxCollider2D)).AddComponent<BoxStorage>()
            .Set("products", new List<ProductAmount> { new ProductAmount(12, ProductType.Vegetables), new ProductAmount(12, ProductType.Milk), new ProductAmount(6, ProductType.Meat) })
            .Set("UI", storageUI).Set("boxPlayer", boxPlayer).Set("playerJob", jobStates).Set("CarryState", carry);
        // Filled only now because the storage UI was created before the storage, the catalogue and
        // the job states.
        storageUI.Set("productsInfo", catalogue).Set("boxStorage", storage).Set("playerJob", jobStates);
        // Taking a product closes the take panel, then the storage panel, and then hands the box
        // to the player.
        OnClick(takeButton, takeBlock.CloseBlockPanel, storageBlock.CloseBlockPanel, storage.GiveBoxToPlayer);
        // The slider's value is discarded. The storage UI reads the slider itself in
        // onProductSliderChange.
        slider.onValueChanged.AddListener(value => storageUI.onProductSliderChange());

        // Orders: a button a product type; the truck brings them after the delivery time and is unloaded into the storage.
        GameObject truckObject = Obj("Truck", null, -10, -7, typeof(SpriteRenderer), typeof(BoxCollider2D));
        truckObject.GetComponent<SpriteRenderer>().sprite = Sprite("truck");
        // The load sits 0.5 above the truck and stays hidden until it is shown.
        GameObject truckBoxes = Obj("TruckBoxes", truckObject.transform, 0, 0.5f, typeof(SpriteRenderer));
        truckBoxes.GetComponent<SpriteRenderer>().sprite = Sprite("truck boxes");
        truckBoxes.SetActive(false);
        Truck truck = truckObject.AddComponent<Truck>().Set("boxStorage", storage).Set("truckBoxes", truckBoxes.AddComponent<TruckBoxes>());
        // The delivery time is 60 and each order holds 10 products. Orders are paid through the
        // money manager and delivered by the truck into the storage.
        OrderManager orderManager = Obj("OrderManager", null).AddComponent<OrderManager>().Set("deliveryTime", 60).Set("productsInOrder", 10)
            .Set("moneyManager", money).Set("productsLocker", Obj("OrderProductsLocker", null).AddComponent<OrderProductsLocker>()).Set("truck", truck);
        foreach (ProductType type in Types)
        {
            // The foreach variable is a fresh variable on each pass, so each lambda keeps its own
            // type and each button orders its own product.
            OnClick(Button("Order" + type, canvas), () => orderManager.MakeOrder((int)type));
        }

        GameObject mopStorage = Obj("MopStorage", null, -8, 2, typeof(BoxCollider2D));
        GameObject mopView = Obj("MopInStorage", mopStorage.transform, 0, 0, typeof(SpriteRenderer));
        mopView.GetComponent<SpriteRenderer>().sprite = Sprite("mop");
        // The mop storage shows the mop through a child sprite and shares the mop item with the
        // dropped mop.
        mopStorage.AddComponent<Mop>().Set("mopItem", mopItem).Set("mopInStorageObject", mopView);

        // The tutorial: walk to the trigger, pick a storage cell, supply a rack, follow the tutorial buyer, wash dirt.
        TutorialManager tutorial = Obj("TutorialManager", null).AddComponent<TutorialManager>();
        // There are seven steps, 0 to 6. GoNextStep is called with 0 by the trigger, 1 through the
        // box cell, 2 by rack supply, 3 to 5 by the tutorial buyer's events, and 6 by washing
        // dirt.
        TutorialStepSettings[] steps = new TutorialStepSettings[7];
        for (int i = 0; i < steps.Length; i++)
        {
            GameObject hint = Obj("TutorialStep" + i, tutorialPanel.transform);
            Text("TutorialHint" + i, hint.transform, "tutorialStep" + i + "Key");
            // The condition is evaluated now, not captured. Steps 3, 4 and 5 load with
            // SetBuyerSettigns, the other steps with nothing, and every step ends with an empty
            // event unless replaced below.
            steps[i] = new TutorialStepSettings { TutorialObject = hint, onStepEnded = On(), onLoadEvent = On(i > 2 && i < 6 ? new UnityAction[] { tutorial.SetBuyerSettigns } : new UnityAction[0]) };
        }
        // The end of step 2 spawns the tutorial buyer and moves the camera focus to
        // "TutorialBuyer", the same string as that prefab's tag, with a focus timer of 3.
        steps[2].onStepEnded = On(spawner.SpawnTutorialBuyer, tutorial.SetBuyerSettigns, () => cameraTransform.SetFocusObject("TutorialBuyer"),
            () => cameraTransform.SetFocusObjectTimer(3));
        // The end of step 5 spawns dirt at spawn index 0, the first of the four spawn points, and
        // hooks the dirt event.
        steps[5].onStepEnded = On(() => dirtSpawner.SpawnDirt(0), tutorial.SetEventToDirt);
        // Step 6 replaces its load event with the dirt hook.
        steps[6].onLoadEvent = On(tutorial.SetEventToDirt);
        tutorial.Set("tutorialObjects", steps).Set("isTutorialActive", true)
            .Set("StartEvent", On(() => tutorialPanel.SetActive(true))).Set("TutorialFinishEvent", On(() => tutorialPanel.SetActive(false)))
            .Set("buyerEvents", new TutorialBuyerEvents { WalkToCashboxEvent = On(() => tutorial.GoNextStep(3)), PlaceEvent = On(() => tutorial.GoNextStep(4)), LeaveEvent = On(() => tutorial.GoNextStep(5)) })
            .Set("onDirtWashEvent", On(() => tutorial.GoNextStep(6)));
        Obj("TutorialTrigger", null, 0, -2, typeof(BoxCollider2D)).AddComponent<TutorialTrigger>().Set("onTriggerEvent", On(() => tutorial.GoNextStep(0)));
        // Passing true includes inactive children, so every rack's supply point gets the step 2
        // event. This loop must come after the racks are built.
        foreach (RackSupplying rackSupply in rackParent.GetComponentsInChildren<RackSupplying>(true))
        {
            rackSupply.Set("OnInterractEvent", On(() => tutorial.GoNextStep(2)));
        }
        // Interacting with the storage opens the storage panel and attaches step 1 to the box
        // cells.
        storage.Set("OnInterractEvent", On(storageBlock.ShowBlockPanel, () => tutorial.AddEventToBoxCell(1)));

        // Co-op: the manager and its sync modules (inactive in a single-player game).
        GameObject remotePlayer = Host.Prefab(Obj("RemotePlayer", null, 0, 0, typeof(SpriteRenderer), typeof(Animator)));
        remotePlayer.GetComponent<SpriteRenderer>().sprite = Sprite("player");
        GameObject coop = Obj("CoopLan", null);
        // Each sync module sits on the same object as the manager and gets only the references it
        // needs: the conveyor, rack parent, box prefab or dirt spawner.
        coop.AddComponent<CoopLanManager>()
            .Set("playerSync", coop.AddComponent<CoopLanPlayerSync>().Set("remotePlayerPrefab", remotePlayer).Set("statusText", Text("CoopStatus", canvas)))
            .Set("buyerSync", coop.AddComponent<CoopLanBuyerSync>()).Set("conveyorSync", coop.AddComponent<CoopLanConveyorSync>().Set("conveer", conveer))
            .Set("rackSync", coop.AddComponent<CoopLanRackSync>().Set("rackParent", rackParent)).Set("worldStateSync", coop.AddComponent<CoopLanWorldStateSync>())
            .Set("orderSync", coop.AddComponent<CoopLanOrderSync>()).Set("boxSync", coop.AddComponent<CoopLanBoxSync>().Set("boxDroppedPrefab", boxDroppedPrefab).Set("rackParent", rackParent))
            .Set("dirtSync", coop.AddComponent<CoopLanDirtSync>().Set("dirtSpawner", dirtSpawner)).Set("dayTaxSync", coop.AddComponent<CoopLanDayTaxSync>());

        // The initialization event hides the loading screen, which was left active when it was
        // built.
        Obj("Game_Initialization", null).AddComponent<Game_Initialization>().Set("onGameInitializate", On(() => loadingScreen.SetActive(false)));
        Obj("GameoverManager", null).AddComponent<GameoverManager>().Set("gameoverPanel", gameoverPanel);

        // Save loads into the others, so its Start runs last (the script execution order of the project).
        Obj("Save", null).AddComponent<Save>().Set("playerObject", player).Set("cameraObject", camera).Set("playerMoney", money)
            .Set("rackParent", rackParent).Set("buyerSpawner", spawner).Set("boxStorage", storage).Set("orderManager", orderManager)
            .Set("truck", truck).Set("dirtspawner", dirtSpawner).Set("marketStats", marketStats).Set("gameTime", gameTime)
            .Set("taxContainer", taxContainer).Set("taxManager", taxManager).Set("tutorialManager", tutorial);
    }

    // The menu scene: buyers walking along their paths behind the menu.
    public static void BuildMenu()
    {
        // Both menu buyer prefabs get their sprite from their lowercased names, "menubuyer" and
        // "menubuyer2".
        GameObject[] prefabs = { MenuBuyerPrefab("MenuBuyer"), MenuBuyerPrefab("MenuBuyer2") };
        Transform[] parents = new Transform[2];
        for (int p = 0; p < parents.Length; p++)
        {
            parents[p] = Obj("MenuPath" + p, null).transform;
            for (int i = 0; i < 3; i++)
            {
                // Each path has three points at x = -4, 0 and 4 (i * 4 - 4), and path p sits at y
                // = p * 3. The name concatenates digits, so path 0, point 1 becomes "MenuPoint01".
                Obj("MenuPoint" + p + i, parents[p], i * 4 - 4, p * 3);
            }
        }
        // The spawner receives the two path parents, not the points. The points are their
        // children.
        Obj("MenuBuyerSpawner", null).AddComponent<MenuBuyerSpawner>().Set("buyerPrefabs", prefabs).Set("buyerParent", parents);
    }

    private static GameObject MenuBuyerPrefab(string name)
    {
        GameObject prefab = Host.Prefab(Obj(name, null, 0, 0, typeof(SpriteRenderer), typeof(Animator)));
        prefab.GetComponent<SpriteRenderer>().sprite = Sprite(name.ToLower());
        // Menu buyers move at 0.02, slower than the 0.1 of market buyers.
        prefab.AddComponent<MenuBuyer>().Set("speed", 0.02f);
        return prefab;
    }

    private static GameObject BuyerPrefab(string name, Type walk)
    {
        GameObject prefab = Host.Prefab(Obj(name, null, 0, 0, typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource)));
        prefab.GetComponent<SpriteRenderer>().sprite = Sprite(name.ToLower());
        // The mood bubble sits 1 above the buyer and starts hidden. The buyer gets three mood
        // sprites: calm, annoyed and angry.
        GameObject mental = Obj("Mental", prefab.transform, 0, 1, typeof(SpriteRenderer));
        mental.SetActive(false);
        prefab.AddComponent<buyer>().Set("MentaiSprites", new[] { Sprite("calm"), Sprite("annoyed"), Sprite("angry") }).Set("AU", prefab.GetComponent<AudioSource>());
        // The walk behaviour is added by Type, so one factory serves both BuyerWalk and
        // TutorialBuyer.
        prefab.AddComponent(walk).Set("speed", 0.1f);
        return prefab;
    }

    /// <summary>
    /// Builds one rack with its walk point 1.5 below it, a particle object, a hidden not-enough
    /// marker 1 above, a supply point 1 below, and its product, upgrade and UI components.
    /// </summary>
    private static Rack Rack(Transform parent, string name, ProductType type, float x, float y, int neededScore, PlayerState supply, ProductInfo[] products, UnityEvent onBuy)
    {
        GameObject rackObject = Obj(name, parent, x, y, typeof(SpriteRenderer), typeof(BoxCollider2D));
        Transform rackPath = Obj(name + "Path", rackObject.transform, 0, -1.5f).transform;
        Obj(name + "Particle", rackObject.transform).AddComponent<ParticleSystem>();
        GameObject notEnough = Obj(name + "NotEnoughProducts", rackObject.transform, 0, 1, typeof(SpriteRenderer));
        notEnough.GetComponent<SpriteRenderer>().sprite = Sprite("not enough products");
        notEnough.SetActive(false);
        // The localization key is the lowercased name plus "Key", so "MilkRack" gives
        // "milkrackKey".
        Rack rack = rackObject.AddComponent<Rack>().Set("rackPath", rackPath).Set("rackName", name.ToLower() + "Key").Set("neededScoreToUnlock", neededScore);
        // The product list comes from the catalogue slot for the rack's type, so products must be
        // filled before any rack is built. The four fill sprites are named from the type, such as
        // "Milk rack full".
        rackObject.AddComponent<RackProductsInfo>().Set("type", type).Set("productList", products[(int)type].Products)
            .Set("fullProductsSprite", Sprite(type + " rack full")).Set("halfProductsSprite", Sprite(type + " rack half"))
            .Set("smallProductsSprite", Sprite(type + " rack small")).Set("emptyProductsSprite", Sprite(type + " rack empty"))
            .Set("NotEnoughtProductsObject", notEnough);
        GameObject supplyPoint = Obj(name + "Supply", rackObject.transform, 0, -1, typeof(BoxCollider2D));
        // The supply point uses the shared supply state and has a wait time of 2.
        supplyPoint.AddComponent<RackSupplying>().Set("SupplyState", supply).Set("waitTime", 2f);
        // The supply point is the rack collider that opens when the rack is bought.
        rackObject.AddComponent<RackUpgrade>().Set("maxRackLevel", 3).Set("onRackBuy", onBuy).Set("rackPrice", 100).Set("rackPriceMultiply", 1.5f)
            .Set("nonBuyedRack", Sprite("rack for sale")).Set("rackCollider", supplyPoint.GetComponent<BoxCollider2D>());
        rackObject.AddComponent<RackUI>();
        return rack;
    }

    // Walk paths: 0 exit, 1 hall, 2-4 aisles by the racks (4 opens with the meat rack), 5 the cashbox.
    private static void SetPaths(WalkPath[] path, Rack vegetables, Rack milk, Rack meat)
    {
        // Hop counts along the graph below. Path 0 to the cashbox is 0 → 1 → 5, which gives 2, and
        // path 5 to the exit is 5 → 1 → 0, which also gives 2.
        int[] toCashbox = { 2, 1, 2, 2, 2, 0 };
        int[] toExit = { 0, 1, 2, 2, 2, 2 };
        // Every link appears in both lists, such as 2 with 3 and 3 with 2, so each connection can
        // be walked both ways. Path 1 connects to every other path.
        int[][] neighbours = { new[] { 1 }, new[] { 0, 2, 3, 4, 5 }, new[] { 1, 3 }, new[] { 2, 4, 1 }, new[] { 1, 3 }, new[] { 1 } };
        // Only paths 2 to 4 have a rack, in the same order as the aisles: vegetables, milk and
        // meat.
        Rack[] racks = { null, null, vegetables, milk, meat, null };
        for (int i = 0; i < path.Length; i++)
        {
            // Neighbour indices become WalkPath references. Only path 4 starts blocked, and the
            // meat rack's purchase event unlocks it.
            path[i].Set("countToCashbox", toCashbox[i]).Set("countToExit", toExit[i]).Set("neighboorsPaths", neighbours[i].Select(n => path[n]).ToArray())
                .Set("syncRack", racks[i]).Set("isBlocked", i == 4);
        }
    }

    private static void RackPanel(Transform panels, string kind, string[] texts, string buttonName)
    {
        GameObject holder = Obj(kind + "PanelHolder", panels);
        GameObject panel = Obj(kind + "RackPanel", holder.transform, 0, 0, typeof(RectTransform));
        Image(kind + "PanelBackground", panel.transform);
        foreach (string text in texts)
        {
            Text(text, panel.transform);
        }

        // Only the Buy panel passes three texts, so only it gets a rack image.
        if (texts.Length == 3)
        {
            Image(kind + "RackImage", panel.transform);
        }
        // The button is a bare EventTrigger with no entries, and the panel starts hidden.
        Obj(buttonName, panel.transform).AddComponent<EventTrigger>();
        panel.SetActive(false);
    }

    private static PlayerState State(string name, PlayerStateType type, bool move, bool wash, bool cashbox, bool carry, string animation = "")
    {
        // The animation name defaults to empty when no animation is given.
        PlayerState state = Asset<PlayerState>(name).Set("CanMove", move).Set("CanWashing", wash).Set("CanCashboxWork", cashbox)
            .Set("CanCarry", carry).Set("AnimationName", animation);
        state.StateType = type;
        return state;
    }

    private static Product Product(ProductType type, string variant, float cost, float colour)
    {
        Product product = Asset<Product>(type + " " + variant).Set("productName", type + " " + variant).Set("type", type)
            .Set("productCost", cost).Set("productColor", new Color(colour, 1f - colour, (int)type / 10f, 1f));
        product.ProductTexture = Sprite(type + " " + variant);
        product.Mass = 1f;
        return product;
    }

    private static T Item<T>(string name, int id, ItemDatabase database, Sprite sprite, GameObject prefab) where T : ItemSO
    {
        T item = Asset<T>(name);
        item.ItemID = id;
        item.ItemName = name;
        item.database = database;
        item.ItemSprite = sprite;
        item.Prefab = prefab;
        // The list is padded with nulls until it reaches the id. For example, with an empty list
        // and id 2, it grows to three entries and slot 2 takes the item. An id already in use is
        // overwritten.
        while (database.items.Count <= id)
        {
            database.items.Add(null);
        }
        database.items[id] = item;
        return item;
    }

    /// <summary>
    /// The asset is named by its key and localizes from the "Natifications" table with the same
    /// key.
    /// </summary>
    private static Natification Natification(string key) => Asset<Natification>(key).Set("natificationText", new LocalizedString("Natifications", key));

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Each call creates a new sprite that carries only its name. Two calls with the same name give
    /// two distinct objects.
    /// </summary>
    private static Sprite Sprite(string name) => new Sprite { name = name };

    private static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, params Type[] components)
    {
        // The components are added when the object is constructed, before it is parented.
        GameObject gameObject = new GameObject(name, components);
        gameObject.transform.SetParent(parent);
        // The position is set after parenting, so x and y are local to the parent, or world
        // coordinates when the parent is null. z is always 0.
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static Image Image(string name, Transform parent) => Obj(name, parent).AddComponent<Image>();

    private static Button Button(string name, Transform parent) => Obj(name, parent).AddComponent<Button>();

    /// <summary>
    /// Each call is added as a listener of the button's click event in the order given. An empty
    /// list adds nothing.
    /// </summary>
    private static void OnClick(Button button, params UnityAction[] calls) => Array.ForEach(calls, button.onClick.AddListener);

    private static void Click(GameObject target, UnityAction call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddVoidPersistentListener(call);
        // Each call adds a new EventTrigger component with one pointer-click entry, so calling
        // Click twice on the same object gives it two triggers.
        target.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    private static UnityEvent On(params UnityAction[] calls)
    {
        // A new event is made on each call, so events are never shared. With no calls it is empty.
        UnityEvent unityEvent = new UnityEvent();
        Array.ForEach(calls, unityEvent.AddListener);
        return unityEvent;
    }
}
