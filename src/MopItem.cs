/*
 * Mop item whose Drop resets the player's job state to NormalState before the base drop.
 */
using UnityEngine;

public class MopItem : Item
{
    public MopItem(ItemSO data) : base(data) { }
    public override void Drop(GameObject droppedObject)
    {
        PlayerJobStates.instance.SetState(PlayerJobStates.instance.NormalState);
        base.Drop(droppedObject);
    }
}
