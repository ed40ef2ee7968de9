/*
 * Returns a product to the local position it had at Awake, and confirms the conveyor's code check
 * for the local player. The host checks the product directly. A client sends a check command,
 * confirms the check locally and asks the conveyor to hold network snapshots for half a second.
 */
using UnityEngine;

public class ProductMover : MonoBehaviour
{
    [SerializeField] private Conveer conveer;

    private Vector3 startPosition;

    private void Awake()
    {
        startPosition = transform.localPosition;
    }

    public void ChangeStartPosition()
    {
        transform.localPosition = startPosition;
    }

    public void CheckCode()
    {
        if (!conveer.IsCodeChecking || !conveer.CanPlayerUseCashier(CoopLanRuntime.LocalPlayerId))
        {
            return;
        }

        if (!CoopLanRuntime.IsClient)
        {
            conveer.CheckProduct();
            return;
        }

        CoopLanRuntime.SendClientMessage?.Invoke("CC|" + JsonUtility.ToJson(new ConveyorCommandPacket
        {
            action = "check",
            playerId = CoopLanRuntime.LocalPlayerId
        }));
        conveer.ConfirmNetworkCheckLocally();
        conveer.HoldNetworkSnapshots(0.5f);
    }
}
