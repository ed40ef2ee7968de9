/*
 * Picks one InterractObject as the target from the triggers the player is inside: the newest one
 * entered wins, and the one entered before it returns when the target is left. Each frame, the
 * target gets InterractWithWait or Interract if it is interactable and the Interract button is
 * down. CurrentPlayerInterractContext is set to this player before every call made to the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInterract : MonoBehaviour
{
    [SerializeField] private RackInfoActiveSwicher rackInfo;
    [SerializeField] private PlayerJobStates playerJobStates;

    private InterractObject target;
    private readonly List<InterractObject> touched = new List<InterractObject>();

    public RackInfoActiveSwicher RackInfo => rackInfo;
    public PlayerJobStates PlayerJobStates => playerJobStates;

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        InterractObject.CurrentPlayerInterractContext = this;
        if (target.CheckInterractable() && Input.GetButtonDown("Interract"))
        {
            if (target.WaitInterracing)
            {
                target.InterractWithWait();
            }
            else
            {
                target.Interract();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        InterractObject entered = other.GetComponent<InterractObject>();
        if (entered != null)
        {
            // Entering a second object leaves the first: the first gets LeaveTrigger and
            // LeaveInterract but stays in touched, so it can become the target again.
            if (target != null && target != entered)
            {
                InterractObject.CurrentPlayerInterractContext = this;
                target.LeaveTrigger();
                target.LeaveInterract();
            }
            touched.Add(entered);
            target = entered;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        InterractObject left = other.GetComponent<InterractObject>();
        touched.Remove(left);
        // Enter A, then B: the target is B and touched is [A, B]. Leaving B makes A the target
        // again, while leaving A first only drops it from touched.
        if (left != null && left == target)
        {
            InterractObject.CurrentPlayerInterractContext = this;
            target.LeaveTrigger();
            target.LeaveInterract();
            // The player is still inside the objects entered before this one: the last of them is the target again.
            target = touched.Count > 0 ? touched[touched.Count - 1] : null;
        }
    }
}
