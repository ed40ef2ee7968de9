/*
 * Lets the player interact with a BoxDropped on the same object. The box can be used only while
 * the player's state allows carrying and the player is not already in the carry state. Checking
 * the box also refreshes its rack info panel while the player can move, and leaving the box
 * removes that panel entry.
 */
using UnityEngine;
using UnityEngine.Events;

public class BoxInterract : InterractObject
{
    [SerializeField] private UnityEvent onInterract;
    [SerializeField] private PlayerState carryState;
    private BoxDropped parentBox;

    private void Awake()
    {
        parentBox = GetComponent<BoxDropped>();
    }

    public override void Interract()
    {
        onInterract.Invoke();
    }

    public override void InterractWithWait()
    {
        // The wait state is set before the base wait logic runs.
        PlayerJobStates.instance.SetWaitState();
        base.InterractWithWait();
    }

    public override bool CheckInterractable()
    {
        // The panel is refreshed only while the current state allows movement.
        if (PlayerJobStates.instance.CurrentState.CanMove)
        {
            parentBox.UpdateUI();
        }
        if (PlayerJobStates.instance.CurrentState.CanCarry && PlayerJobStates.instance.CurrentState != carryState)
        {
            return true;
        }
        return false;
    }

    public override void LeaveInterract()
    {
        PlayerInterract context = InterractObject.CurrentPlayerInterractContext;
        RackInfoActiveSwicher contextRackInfo = context != null ? context.RackInfo : RackInfoActiveSwicher.instance;
        if (contextRackInfo != null)
        {
            contextRackInfo.DeleteInfoObject(gameObject);
        }
    }
}
