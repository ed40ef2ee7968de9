/*
 * Handles a dropped mop that counts down once per second and then calls Mop.ReturnMop and destroys
 * itself. Before that happens, a player with an empty inventory can take it. Taking it adds the
 * mop item, switches to the washing state and removes the object's info panel entry.
 */
using UnityEngine;
using System.Collections;

public class MopDropped : InterractObject
{
    private Mop MopStorage;

    [SerializeField] private int timeToReturn;

    [SerializeField] private ItemSO mopItem;

    private int timeRemaining;

    private void Start()
    {
        MopStorage = FindObjectOfType<Mop>();
        // With a timeToReturn of 5, the mop returns after about 5 seconds. A value of 0 or less
        // skips the loop and returns it at once.
        timeRemaining = timeToReturn;
        StartCoroutine(TimerCoroutine());
    }

    private IEnumerator TimerCoroutine()
    {
        while (timeRemaining > 0)
        {
            yield return new WaitForSeconds(1);

            timeRemaining--;
        }

        ReturnToStorage();
    }

    public void ReturnToStorage()
    {
        MopStorage.ReturnMop();
        Destroy(gameObject);
    }

    public override bool CheckInterractable()
    {
        if (Inventory.instance.IsInventoryEmpty())
        {
            return true;
        }

        return false;
    }

    public override void Interract()
    {
        if (Inventory.instance.IsInventoryEmpty())
        {
            // The item is added only when the inventory is empty, matching the check in
            // CheckInterractable.
            Inventory.instance.AddItem(mopItem);
            PlayerJobStates.instance.SetState(PlayerJobStates.instance.WashingState);

            RackInfoActiveSwicher.instance.DeleteInfoObject(gameObject);

            Destroy(gameObject);
        }
    }
}
