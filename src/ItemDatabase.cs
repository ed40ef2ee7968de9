using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewItemDatabase", menuName = "Inventory/Database")]
public class ItemDatabase : ScriptableObject
{
    // items[i].ItemID == i: a saved item is found again by its ID.
    public List<ItemSO> items;
}
