/*
 * Restores each child rack's bought flag and level at load order 0, and restores its shelf
 * products only if it is bought.
 */
using UnityEngine;

public class RackDataLoader : MonoBehaviour, IDataLoad
{
    public int GetInitPlace()
    {
        return 0;
    }

    public void Load(GameData gameData)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Child i reads racksData[i], so racks must keep the child order and count they had
            // when saved.
            transform.GetChild(i).GetComponent<Rack>().RackUpgradeing.SetSaveData(gameData.marketData.racksData[i].isBuyed,gameData.marketData.racksData[i].level);
            if (gameData.marketData.racksData[i].isBuyed)
            {
                transform.GetChild(i).GetComponent<Rack>().RackProducts.SetSaveData (gameData.marketData.racksData[i].productsInRack);
            }
            
        }
        
    }
}
