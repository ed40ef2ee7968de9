/*
 * One dirt spot. It spawns a dirt prefab at its own position with a chosen sprite and links the
 * dirt back to this spot. It remembers the dirt and its sprite index until DeleteDirt clears them,
 * and the index is -1 while the spot is empty. It does not check for dirt that is already there;
 * callers do that.
 */
using UnityEngine;

public class DirtSpawn : MonoBehaviour
{
    [SerializeField] private Dirt spawnedDirt;
    [SerializeField] private GameObject DirtPrefab;
    [SerializeField] private Sprite[] DirtSprites;
    [SerializeField] private int spawnedSpriteIndex = -1;

    public Dirt SpawnedDirt { get { return spawnedDirt; } }

    public void SpawnDirt()
    {
        if (DirtSprites == null || DirtSprites.Length == 0)
        {
            return;
        }

        SpawnDirt(Random.Range(0, DirtSprites.Length));
    }

    public void SpawnDirt(int spriteIndex)
    {
        if (DirtSprites == null || DirtSprites.Length == 0)
        {
            return;
        }

        GameObject damageSpot = Instantiate(DirtPrefab);
        damageSpot.transform.position = transform.position;
        // Indexes out of range are clamped. With 4 sprites, 7 becomes 3 and -1 becomes 0.
        spawnedSpriteIndex = Mathf.Clamp(spriteIndex, 0, DirtSprites.Length - 1);
        damageSpot.GetComponent<SpriteRenderer>().sprite = DirtSprites[spawnedSpriteIndex];
        damageSpot.GetComponent<Dirt>().SetParentSpawn(GetComponent<DirtSpawn>());
        spawnedDirt = damageSpot.GetComponent<Dirt>();
    }

    public void DeleteDirt()
    {
        spawnedDirt = null;
        spawnedSpriteIndex = -1;
    }

    public int GetSpawnedSpriteIndex()
    {
        return spawnedSpriteIndex;
    }
}
