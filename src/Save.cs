/*
 * Scene singleton that saves on quit or on request and loads at start. Start gathers every active
 * IDataLoad component, runs Loading when Load is set, and then always starts game initialization.
 * Saveing builds a GameData from the configured scene references and every ISaveStateObject,
 * including inactive ones, and hands it to SaveSystem.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Save : Singleton<Save>
{
    public bool Load = true;

    [Header("Player")]
    [SerializeField] private GameObject playerObject;
    [SerializeField] private GameObject cameraObject;
    private BoxPlayerController playerBox;

    [Header("Market")]
    [SerializeField] private MoneyManager playerMoney;
    [SerializeField] private Transform rackParent;
    [SerializeField] private BuyerSpawner buyerSpawner;
    [SerializeField] private BoxStorage boxStorage;
    [SerializeField] private OrderManager orderManager;
    [SerializeField] private Truck truck;
    [SerializeField] private DirtSpawner dirtspawner;
    [SerializeField] private MarketStats marketStats;
    [SerializeField] private GameTime gameTime;
    [SerializeField] private TaxContainer taxContainer;
    [SerializeField] private TaxManager taxManager;

    [Header("Tutorial")]
    [SerializeField] private TutorialManager tutorialManager;

    private List<IDataLoad> dataLoadList;
    private ISaveStateObject[] stateObjects;
    private GameData gameData;
    private void Start()
    {
        playerBox = playerObject.GetComponent<BoxPlayerController>();
        dataLoadList = FindAllDataLoadObjects();
        //Проверяем, нужно ли запускать загрузку в этой сцене
        if (Load)
        {
            Loading();
        }
        Game_Initialization.instance.GameInitializate();

    }
    //Сохранение игры
    public void Saveing()
    {
        // Nothing is written once the game is over, so the previous save file stays.
        if (GameoverManager.instance.GetGameoverState()) return;

        stateObjects = FindObjectsOfType<MonoBehaviour>(true)
            .OfType<ISaveStateObject>()
            .ToArray();

        SaveSystem.SaveData(new GameData(new PlayerData(playerObject), new MarketData(playerMoney, rackParent,
            buyerSpawner.Buyers, boxStorage.GetProducts(), orderManager.GetOrder(), truck.GetBoxes(),
            orderManager.GetSecondsToDelivery(), dirtspawner.GetSpawns(), gameTime, marketStats, taxContainer, taxManager),
            new ObjectsData(stateObjects), new TutorialData(tutorialManager)));
    }

    //Загрузка игры
    public GameData Loading()
    {
        gameData = SaveSystem.LoadData();
        // A missing or unreadable file leaves gameData null and skips all loaders.
        if (gameData == null)
            return null;

        // Сортировка загрузчиков по порядку
        for (int i = 0; i < dataLoadList.Count; i++)
        {
            // Bubble sort by GetInitPlace, ascending; it swaps only on strictly greater, so
            // loaders with equal places keep the order they were found in. For example, places 2,
            // 0, 0 become 0, 0, 2.
            for (int j = 0; j < dataLoadList.Count - 1; j++)
            {
                if (dataLoadList[j].GetInitPlace() > dataLoadList[j + 1].GetInitPlace())
                {
                    IDataLoad save = dataLoadList[j];
                    dataLoadList[j] = dataLoadList[j + 1];
                    dataLoadList[j + 1] = save;
                }
            }
        }

        // Загрузка данных
        for (int i = 0; i < dataLoadList.Count; i++)
        {
            // Each loader gets the same GameData after the lower-numbered ones have run.
            dataLoadList[i].Load(gameData);
        }

        // Scene objects are restored after every loader.
        gameData.objectsData.Loading();

        return gameData;
    }

    /// <returns>если данные не были загружены то вернет null</returns>
    public GameData GetGameData()
    {
        return gameData;
    }

    private void OnApplicationQuit()
    {
        // Quitting saves, subject to the game-over check in Saveing.
        Saveing();
    }

    private List<IDataLoad> FindAllDataLoadObjects()
    {
        // Without the include-inactive flag only active objects are returned, so loaders on
        // inactive objects are skipped.
        IEnumerable<IDataLoad> iDataLoadList = FindObjectsOfType<MonoBehaviour>().OfType<IDataLoad>();
        return new List<IDataLoad>(iDataLoadList);
    }
}
