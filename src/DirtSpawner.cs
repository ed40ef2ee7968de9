/*
 * Places dirt on a fixed set of DirtSpawn spots and keeps dirtCount and DirtPercent matching them.
 * On the host, a coroutine puts dirt on a random free spot at an interval that shortens as buyers
 * increase. Clients only copy the host's state through the snapshot methods. Spawns raise the
 * count directly, and Dirt.OnDestroy lowers it through DeleteDirt. Network removals skip that
 * callback and adjust the count themselves.
 */
using UnityEngine;
using System.Collections;
using System;

public class DirtSpawner : MonoBehaviour, IDataLoad
{
    [SerializeField] private DirtSpawn[] dirtSpawns;
    /// <summary>
    /// Number of spots holding dirt. SpawnDirt raises it, DeleteDirt lowers it, and it is recounted
    /// from the spots after a network snapshot.
    /// </summary>
    [SerializeField] private int dirtCount;
    [SerializeField] private int timeToSpawnDirt = 60;
    [SerializeField] private BuyerSpawner buyerSpawner;
    [SerializeField] private float timeToSpawnBuyersMultiply = 0.95f;
    [Header("Natification")]
    [SerializeField] private Natification marketDirtContamination50;
    [SerializeField] private Natification marketDirtContamination75;
    [SerializeField] private Natification marketDirtContamination100;
    /// <summary>
    /// A fraction from 0 to 1, not a value out of 100. For example, 3 dirty spots out of 8 give
    /// 0.375.
    /// </summary>
    public float DirtPercent { get; private set; }

    private void Start()
    {
        // Clients never run the spawn loop. StartSpawning checks this again in case it is called
        // from elsewhere.
        if (CoopLanRuntime.IsClient)
        {
            return;
        }

        StartSpawning();

    }
    public void StartSpawning()
    {
        if (CoopLanRuntime.IsClient)
        {
            return;
        }

        StartCoroutine(Spawn());
    }
    public void StopSpawning() => StopAllCoroutines();
    IEnumerator Spawn()
    {
        while (true)
        {  
            // With timeToSpawnDirt 60 and multiplier 0.95, the wait is 60 - 3 * (buyerCount + 1).
            // That is 57 seconds with no buyers and 48 with three. The cast drops the fraction.
            yield return new WaitForSeconds((int)(timeToSpawnDirt + (timeToSpawnDirt*timeToSpawnBuyersMultiply - timeToSpawnDirt)*(buyerSpawner.buyerCount+1)));
            if (dirtCount != dirtSpawns.Length) // проверяем есть ли место, куда заспавнить
                SpawnDirt(); // Спавним грязюку
        }
    }

    public void SpawnDirt() // Спавним грязь
    {
        if (dirtSpawns == null || dirtSpawns.Length == 0)
        {
            return;
        }

        // Makes up to dirtSpawns.Length random picks, repeats allowed, and spawns on the first
        // free spot it finds. If every pick lands on an occupied spot, nothing spawns this time.
        for (int i = 0; i < dirtSpawns.Length; i++)
        {
            int randomDirt = UnityEngine.Random.Range(0, dirtSpawns.Length); // выбираем рандомный спавн для грязи
            if (dirtSpawns[randomDirt].SpawnedDirt == null) // если на нем не заспавнена уже грязь, то спавним
            {
                SpawnDirt(randomDirt);
                return;
            }
        }
    }

    public void SpawnDirt(int positionID)
    {
        SpawnDirt(positionID, -1);
    }

    /// <summary>
    /// A spriteIndex of -1 lets the spot choose a random sprite. Any other value is passed on and
    /// clamped there.
    /// </summary>
    public void SpawnDirt(int positionID, int spriteIndex)
    {
        if (positionID < 0 || dirtSpawns == null || positionID >= dirtSpawns.Length)
        {
            return;
        }

        if (dirtSpawns[positionID].SpawnedDirt != null)
        {
            return;
        }

        // The count rises before the notifications so that they see the new total.
        dirtCount += 1; // Добавляем к грязи +1
        SendDirtNotifications(); // отправляем уведомления
        CalculateDirtProcent();

        
        if (spriteIndex >= 0)
        {
            dirtSpawns[positionID].SpawnDirt(spriteIndex); // Спавним грязь по id
            return;
        }

        dirtSpawns[positionID].SpawnDirt();
        

    }

    private void CalculateDirtProcent()
    {
        if (dirtSpawns == null || dirtSpawns.Length == 0) // на всякий случай чекаем, чтобы не случилась ничего страшно
        {
            DirtPercent = 0;
            return;
        }

        DirtPercent = (float)dirtCount / dirtSpawns.Length; // считаем процент грязи
    }

    /// <summary>
    /// Called from Dirt.OnDestroy and ExecuteNetworkWash. The clamp keeps the count from going
    /// below zero.
    /// </summary>
    public void DeleteDirt()
    {
        dirtCount = Mathf.Max(0, dirtCount - 1);
        CalculateDirtProcent();
    }

    public DirtSpawn[] GetSpawns()
    {
        return dirtSpawns;
    }

    /// <summary>
    /// Matches by reference. Returns -1 when the spot is null or not in the array.
    /// </summary>
    public int GetSpawnIndex(DirtSpawn spawn)
    {
        if (spawn == null || dirtSpawns == null)
        {
            return -1;
        }

        for (int i = 0; i < dirtSpawns.Length; i++)
        {
            if (dirtSpawns[i] == spawn)
            {
                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// Builds one entry per spot in array order, so the receiver matches entries by index. A null
    /// spot reports no dirt and sprite -1.
    /// </summary>
    public DirtSnapshotData[] GetNetworkDirts()
    {
        if (dirtSpawns == null)
        {
            return new DirtSnapshotData[0];
        }

        DirtSnapshotData[] networkDirts = new DirtSnapshotData[dirtSpawns.Length];
        for (int i = 0; i < dirtSpawns.Length; i++)
        {
            networkDirts[i] = new DirtSnapshotData
            {
                spawned = dirtSpawns[i] != null && dirtSpawns[i].SpawnedDirt != null,
                spriteIndex = dirtSpawns[i] != null ? dirtSpawns[i].GetSpawnedSpriteIndex() : -1,
                washEffectActive = dirtSpawns[i] != null && dirtSpawns[i].SpawnedDirt != null && dirtSpawns[i].SpawnedDirt.IsWashEffectActive()
            };
        }

        return networkDirts;
    }

    /// <summary>
    /// Makes each spot match the snapshot. Missing dirt is created with the sprite that was sent,
    /// the wash effect is turned on when flagged, and dirt the snapshot lacks is removed. Only the
    /// length of the shorter array is walked.
    /// </summary>
    public void ApplyNetworkDirts(DirtSnapshotData[] networkDirts)
    {
        if (networkDirts == null || dirtSpawns == null)
        {
            return;
        }

        int count = Mathf.Min(networkDirts.Length, dirtSpawns.Length);
        for (int i = 0; i < count; i++)
        {
            if (networkDirts[i].spawned)
            {
                if (dirtSpawns[i].SpawnedDirt == null)
                {
                    // Calls the spot directly rather than SpawnDirt, so no notification fires. The
                    // recount below fixes the count.
                    dirtSpawns[i].SpawnDirt(networkDirts[i].spriteIndex);
                }

                if (dirtSpawns[i].SpawnedDirt != null)
                {
                    dirtSpawns[i].SpawnedDirt.ApplyNetworkWashEffect(networkDirts[i].washEffectActive);
                }
            }
            else if (dirtSpawns[i].SpawnedDirt != null)
            {
                // Skipping the destroy callback stops OnDestroy from lowering the count a second
                // time. The spot is cleared right away because Destroy only takes effect at the
                // end of the frame.
                dirtSpawns[i].SpawnedDirt.SkipDestroyNotify();
                Destroy(dirtSpawns[i].SpawnedDirt.gameObject);
                dirtSpawns[i].DeleteDirt();
            }
        }

        // The count is rebuilt from the spots, so both the creations and the removals above are
        // reflected.
        RecalculateDirtCount();
    }

    /// <summary>
    /// Removes the dirt on one spot without its destroy callback, so the spot is cleared and the
    /// count lowered here directly.
    /// </summary>
    public void ExecuteNetworkWash(int positionID)
    {
        if (positionID < 0 || dirtSpawns == null || positionID >= dirtSpawns.Length)
        {
            return;
        }

        if (dirtSpawns[positionID].SpawnedDirt == null)
        {
            return;
        }

        dirtSpawns[positionID].SpawnedDirt.SkipDestroyNotify();
        Destroy(dirtSpawns[positionID].SpawnedDirt.gameObject);
        dirtSpawns[positionID].DeleteDirt();
        DeleteDirt();
    }

    public void PlayNetworkWashEffect(int positionID)
    {
        if (positionID < 0 || dirtSpawns == null || positionID >= dirtSpawns.Length)
        {
            return;
        }

        if (dirtSpawns[positionID].SpawnedDirt == null)
        {
            return;
        }

        dirtSpawns[positionID].SpawnedDirt.ApplyNetworkWashEffect(true);
    }

    private void RecalculateDirtCount()
    {
        dirtCount = 0;
        if (dirtSpawns != null)
        {
            for (int i = 0; i < dirtSpawns.Length; i++)
            {
                if (dirtSpawns[i] != null && dirtSpawns[i].SpawnedDirt != null)
                {
                    dirtCount++;
                }
            }
        }

        CalculateDirtProcent();
    }

    /// <summary>
    /// Thresholds use integer division and exact equality. With 8 spots they are 4, 6 and 8; with 6
    /// spots they are 3, 4 and 6. Each one fires only on the spawn that reaches it.
    /// </summary>
    private void SendDirtNotifications()
    {
        if (NatificationSystem.instance == null)
        {
            return;
        }

        if (dirtCount == dirtSpawns.Length / 2)
            NatificationSystem.instance.CreateNatification(marketDirtContamination50);
        else if (dirtCount == dirtSpawns.Length * 3/4)
            NatificationSystem.instance.CreateNatification(marketDirtContamination75);
        else if (dirtCount == dirtSpawns.Length)
            NatificationSystem.instance.CreateNatification(marketDirtContamination100);
    }

    /// <summary>
    /// Each flagged index goes through SpawnDirt, so the count, percent and notifications update as
    /// for a live spawn. The sprite is chosen at random.
    /// </summary>
    public void Load(GameData gameData)
    {
        if (gameData.marketData.dirtData != null)
        {
            for (int i = 0; i < gameData.marketData.dirtData.isDirtSpawned.Length; i++)
            {
                if (gameData.marketData.dirtData.isDirtSpawned[i] == true) // Смотрим, была ли на этом флаге грязь, если была, то загружаем грязь и обращаемся к функции ниже, чтобы добавить соответствующий уровень грязи
                {
                    SpawnDirt(i);
                }
            }
        }

    }

    public int GetInitPlace()
    {
        return 0; // Отобразится первым сверху
    }
}
