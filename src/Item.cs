/*
 * Wraps item data, null for an empty slot; Drop spawns that data's prefab where the dropping
 * object stands.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public ItemSO itemData;

    public Item(ItemSO data)
    {
        itemData = data;
    }

    public virtual void Drop(GameObject droppedObject)
    {
        Object.Instantiate(itemData.Prefab, droppedObject.transform.position, Quaternion.identity);
    }
}
