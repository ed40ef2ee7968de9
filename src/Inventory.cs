/*
 * Keeps the carried items in a list that starts with one slot; an Item with null itemData marks a
 * slot empty, and SelectedItem is the first slot. AddItem and DeleteItem write a slot and refresh
 * the InventoryUI looked up by tag in Start, so they need Start to have run. Pressing Drop spawns
 * the selected item and clears slot 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public static Inventory instance;

    public ItemDatabase database;

    private InventoryUI inventoryUI;

    public List<Item> Items { get; private set; } = new List<Item> { new Item(null) };
    public Item SelectedItem => Items[0];

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        inventoryUI = GameObject.FindGameObjectWithTag("InventoryUI").GetComponent<InventoryUI>();
    }

    private void Update()
    {
        if (Input.GetButtonDown("Drop") && SelectedItem.itemData != null)
        {
            SelectedItem.Drop(gameObject);
            DeleteItem(0);
        }
    }

    public bool IsInventoryEmpty()
    {
        return SelectedItem.itemData == null;
    }

    public void AddItem(Item item)
    {
        // An empty slot must exist before adding: with none, FindIndex gives -1 and the indexer
        // throws. Mop checks IsInventoryEmpty before it adds.
        Items[Items.FindIndex(slot => slot.itemData == null)] = item;
        inventoryUI.ChangeSelectedItem(item.itemData.ItemSprite);

        AmountItem amountItem = item as AmountItem;
        if (amountItem != null)
        {
            inventoryUI.UpdateCountText(amountItem.Amount, amountItem.MaxAmount);
        }
        else
        {
            inventoryUI.DisableCountText();
        }
    }

    public void AddItem(ItemSO itemData)
    {
        AddItem(itemData.GetItemType());
    }

    public void DeleteItem(int index)
    {
        Items[index] = new Item(null);
        inventoryUI.ChangeSelectedItem(null);
        inventoryUI.DisableCountText();
    }
}
