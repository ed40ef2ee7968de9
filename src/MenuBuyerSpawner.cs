/*
 * Spawns a random menu buyer prefab every 15 seconds, starting at once, at the first point of a
 * randomly chosen route parent, and hands that parent to the buyer as its route.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuBuyerSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject[] buyerPrefabs;
    [SerializeField]
    private Transform[] buyerParent;




    void Start()
    {
        StartCoroutine(SpawningBuyers());
    }
    IEnumerator SpawningBuyers()
    {
        while (true)
        {
            Spawn();
            yield return new WaitForSeconds(15);
        }
    }
    private void Spawn()
    {
        int selectedBuyer = Random.Range(0, buyerPrefabs.Length);
        int selectedSpawn = Random.Range(0, buyerParent.Length);
        // Each route parent needs at least one child, since its first child is the spawn position.
        GameObject newBuyer = Instantiate(buyerPrefabs[selectedBuyer], buyerParent[selectedSpawn].GetChild(0).position, Quaternion.identity);
        newBuyer.GetComponent<MenuBuyer>().BuyerInit(buyerParent[selectedSpawn]);

    }

}
