/*
 * Spawns, tracks and removes shopper objects, and rebuilds them from saved data or from data the
 * host sends. On the host, a coroutine waits for an interval and then spawns a random preset if
 * the market is below the cap. The interval gets shorter as the market score rises and longer as
 * more buyers are present. Clients never run that loop. Every spawn path adds the object to buyers
 * and raises buyerCount together, and DeleteBuyer and ClearAllBuyers undo both, so the two stay in
 * step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuyerSpawner : MonoBehaviour,IDataLoad
{
    [SerializeField] private Transform buyerSpawnPoint;
    [SerializeField] private int timeToSpawn;
    /// <summary>
    /// Set by AddBonus from the market score. The spawn interval divides by this value minus 0.08
    /// for each buyer present.
    /// </summary>
    [SerializeField] private float timeMultiplyer;
    [SerializeField] private int minTimeToSpawn;
    [SerializeField] private int maxBuyersCount = 8;
    private bool spawningEnabled = true;

    public List<GameObject> Buyers { get { return buyers; } }

    [SerializeField] private List<GameObject> buyers;
    [SerializeField] private GameObject[] BuyerPresets;
    [SerializeField] private GameObject TutorialBuyer;
    public int buyerCount { get; private set; }

    private const float BASEBONUSMULTIPLYER = 0.08f;
    private void Start()
    {
        // Clients show buyers that come from the host, so their own spawn loop is switched off and
        // never started.
        if (CoopLanRuntime.IsClient)
        {
            spawningEnabled = false;
            StopSpawning();
            return;
        }

        StartSpawning();
    }
    public void StartSpawning() => StartCoroutine(BuyerSpawning());
    public void StopSpawning() => StopAllCoroutines();

    IEnumerator BuyerSpawning()
    {
        int time = 0;
        while (true)
        {
            if (!spawningEnabled)
            {
                yield return null;
                continue;
            }

            // Example: timeToSpawn 30, timeMultiplyer 1.16 and buyerCount 2 give 30 / (1.16 -
            // 0.16) = 30 seconds. Fewer buyers or a higher score shorten the wait. The cast drops
            // the fraction.
            time = (int)(timeToSpawn / (timeMultiplyer - buyerCount * BASEBONUSMULTIPLYER));
            if (time < minTimeToSpawn) time = minTimeToSpawn;

            yield return new WaitForSeconds(time);
            
            // The cap is checked after the wait, so a full market skips this round and the loop
            // waits again.
            if (buyerCount < maxBuyersCount) SpawnBuyer();
        }
    }

    public void SpawnBuyer()
    {
        GameObject buyer;

        int id = GetRandomBuyer(BuyerPresets);

        buyer = Instantiate(BuyerPresets[id]);

        buyer.transform.position = buyerSpawnPoint.position;
        buyer.GetComponent<BuyerWalk>().SetParentSpawn(GetComponent<BuyerSpawner>());
        buyer.GetComponent<buyer>().SetPrefabID(id); // Сохраняем id для пересоздания префаба
        buyer.GetComponent<buyer>().SetTutorialBuyer(false);
        buyerCount++;
        buyers.Add(buyer);
    }

    public void SpawnTutorialBuyer()
    {
        GameObject buyer;

        buyer = Instantiate(TutorialBuyer);

        buyer.transform.position = buyerSpawnPoint.position;
        buyer.GetComponent<BuyerWalk>().SetParentSpawn(GetComponent<BuyerSpawner>());
        buyer.GetComponent<buyer>().SetTutorialBuyer(true);
        buyerCount++;
        buyers.Add(buyer);
    }

    public void AddBonus(int score)
    {
        // score / 50 is integer division, so the bonus rises in steps of 50. A score of 120 gives
        // 2, so timeMultiplyer becomes 1.16, and any score below 50 gives 1.0.
        timeMultiplyer = 1f + score/50 * BASEBONUSMULTIPLYER;
    }
    /// <summary>
    /// Removes only the first list entry that holds this exact object, and lowers buyerCount only
    /// when one was found. The object itself is not destroyed here.
    /// </summary>
    public void DeleteBuyer(GameObject buyer)
    {
        bool removed = false;
        for (int i = 0; i < buyers.Count; i++)
        {
            if (buyers[i] == buyer)
            {
                buyers.RemoveAt(i);
                removed = true;
                break;
            }
        }

        if (removed)
        {
            buyerCount = Mathf.Max(0, buyerCount - 1);
        }
    }

    public void SpawnSavedBuyer(BuyerData data)
    {
        
        GameObject buyer;

        if (data.isTutorial == true) buyer = Instantiate(TutorialBuyer);
        else buyer = Instantiate(BuyerPresets[data.prefabID]); // Пересоздаем префаб по сохраненному id

        buyer.transform.position = new Vector2(data.position[0], data.position[1]);

        // Saved buyers get their paths set here, a call that SpawnBuyer and SpawnTutorialBuyer do
        // not make.
        buyer.GetComponent<BuyerWalk>().SetPaths();
        buyer.GetComponent<BuyerWalk>().SetParentSpawn(GetComponent<BuyerSpawner>());

        buyerCount++;
        buyers.Add(buyer);

        buyer.GetComponent<buyer>().IsSavedBuyer = true; // Данный параметр устанавливат состояние путников, которые были раньше, а покупатели на конвеере только сейчаc не будут пересоздаваться
        buyer.GetComponent<BuyerWalk>().SetSavedSettings(data.selectedPath);
        buyer.GetComponent<buyer>().SetSavedSettings(data);
        buyer.GetComponent<buyer>().SetPrefabID(data.prefabID); // Сохраняем id для будущих пересозданий
        buyer.GetComponent<buyer>().SetTutorialBuyer(data.isTutorial);

        // A buyer whose queueInConveerID is not 999 makes the conveyor space out its queue again.
        if (data.queueInConveerID != 999)
            buyer.GetComponent<BuyerWalk>().GetConveer().ChangeBuyersPosition(); // Сдвигаем остальных покупателей
    }

    private int GetRandomBuyer(GameObject[] buyerList)
    {
        return Random.Range(0, buyerList.Length);
    }

    public bool IsBuyersInMarket()
    {
        if (buyerCount == 0) return false;
        else return true;
    }

    /// <summary>
    /// Spawns each saved buyer in order, then applies its queue and destination flags to Buyers[i].
    /// Buyers[i] is the buyer just spawned only if the list was empty before Load started. When
    /// both flags are set, goToExit takes priority over goToCashbox.
    /// </summary>
    public void Load(GameData gameData)
    {
        for (int i = 0; i < gameData.marketData.buyersData.Length; i++)
        {
            BuyerData data = gameData.marketData.buyersData[i];
            SpawnSavedBuyer(data);

            if(Buyers[i].GetComponent<buyer>().queueInConveerID != 999)
            {
                Buyers[i].GetComponent<BuyerWalk>().ChangePositionOnCashBox(); // Обновляем путь у покупателей
            }

            if(data.goToExit)
            {
                Buyers[i].GetComponent<BuyerWalk>().GoingToExit();
            }
            else if (data.goToCashbox)
            {
                Buyers[i].GetComponent<BuyerWalk>().GoingToCashbox();
            }

        }

        if (gameData.marketData.buyersData.Length != 0) // Добавляем ему его инвентарь (если есть)
            Buyers[0].GetComponent<BuyerWalk>().GetConveer().AddSavedProducts(); // Обращается к первому, потому что тот стоит на конвееере

    }

    /// <summary>
    /// Load-order value for IDataLoad. DirtSpawner and MoneyManager return 0 here.
    /// </summary>
    public int GetInitPlace()
    {
        return 250;
    }

    /// <summary>
    /// Builds a buyer from data the host sends. The prefab ID is stored even for a tutorial buyer.
    /// With visualOnly set, the walking and buyer components are disabled, so the object only
    /// appears and runs no logic of its own. It still counts toward buyerCount and is removed by
    /// ClearAllBuyers.
    /// </summary>
    public GameObject SpawnNetworkBuyer(int prefabId, bool isTutorial, Vector2 position, bool visualOnly = true)
    {
        GameObject buyerObject = Instantiate(isTutorial ? TutorialBuyer : BuyerPresets[prefabId]);
        buyerObject.transform.position = position;

        buyer buyerComponent = buyerObject.GetComponent<buyer>();
        if (buyerComponent != null)
        {
            buyerComponent.SetPrefabID(prefabId);
            buyerComponent.SetTutorialBuyer(isTutorial);
        }

        BuyerWalk walkComponent = buyerObject.GetComponent<BuyerWalk>();
        if (walkComponent != null)
        {
            walkComponent.SetParentSpawn(GetComponent<BuyerSpawner>());
        }

        if (visualOnly)
        {
            if (walkComponent != null)
            {
                walkComponent.enabled = false;
            }

            if (buyerComponent != null)
            {
                buyerComponent.enabled = false;
            }
        }

        buyers.Add(buyerObject);
        buyerCount++;
        return buyerObject;
    }

    /// <summary>
    /// Also sets the flag the loop checks, so a loop that is still running idles frame by frame
    /// instead of spawning. Disabling calls StopAllCoroutines, which stops every coroutine on this
    /// component.
    /// </summary>
    public void SetSpawningEnabled(bool enabledState)
    {
        spawningEnabled = enabledState;
        if (enabledState)
            StartSpawning();
        else
            StopSpawning();
    }

    public void ClearAllBuyers()
    {
        // In Unity, entries that are already destroyed compare equal to null and are skipped. The
        // list and the count are then reset together.
        for (int i = buyers.Count - 1; i >= 0; i--)
        {
            if (buyers[i] != null)
                Destroy(buyers[i]);
        }

        buyers.Clear();
        buyerCount = 0;
    }

}
