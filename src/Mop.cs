/*
 * Interactable only while the mop is stored and the inventory is empty. Taking it adds the mop
 * item, switches the player to the washing state and hides the stored mop until ReturnMop restores
 * both.
 */
using UnityEngine;

public class Mop : InterractObject
{
    [SerializeField] private ItemSO mopItem;
    [SerializeField] private GameObject mopInStorageObject;

    private bool mopInStorage = true;

    public override bool CheckInterractable()
    {
        return mopInStorage && Inventory.instance.IsInventoryEmpty();
    }

    public override void Interract()
    {
        if (CheckInterractable())
        {
            Inventory.instance.AddItem(mopItem);
            PlayerJobStates.instance.SetState(PlayerJobStates.instance.WashingState);

            mopInStorage = false;
            mopInStorageObject.SetActive(false);
        }
    }

    public void ReturnMop()
    {
        mopInStorage = true;
        mopInStorageObject.SetActive(true);
    }
}
