/*
 * Base for interactable scene objects, with virtual hooks to interact, leave and check
 * availability. The static CurrentPlayerInterractContext, shared by all of them, gives the player
 * acting.
 */
using System.Collections;
using UnityEngine;

public class InterractObject : MonoBehaviour
{
    public static PlayerInterract CurrentPlayerInterractContext;

    [SerializeField] private float waitTime = 1f;
    [field: SerializeField] public bool WaitInterracing { get; protected set; }

    public bool CanInterracting { get; private set; } = true;

    public virtual void Interract()
    {
    }

    public virtual void InterractWithWait()
    {
        StartCoroutine(WaitForInterract());
    }

    public virtual bool CheckInterractable()
    {
        return CanInterracting;
    }

    public virtual void LeaveInterract()
    {
    }

    public virtual void LeaveTrigger()
    {
    }

    /// <summary>
    /// Blocks interaction for waitTime seconds, during which the base check returns false. It then
    /// re-enables interaction and calls Interract.
    /// </summary>
    private IEnumerator WaitForInterract()
    {
        CanInterracting = false;
        yield return new WaitForSeconds(waitTime);
        CanInterracting = true;
        Interract();
    }
}
