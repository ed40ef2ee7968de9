/*
 * Wraps a single Item in an asset created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewItem", menuName = "Inventory/Item")]
public class ItemObject : ScriptableObject
{
    public Item item;
}
