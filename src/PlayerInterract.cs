using UnityEngine;

public class PlayerInterract : MonoBehaviour
{
    [SerializeField] private RackInfoActiveSwicher rackInfo;
    [SerializeField] private PlayerJobStates playerJobStates;

    private InterractObject target;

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
            target = entered;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        InterractObject left = other.GetComponent<InterractObject>();
        if (left != null && left == target)
        {
            InterractObject.CurrentPlayerInterractContext = this;
            target.LeaveTrigger();
            target.LeaveInterract();
            target = null;
        }
    }
}
