/*
 * Lets the local player step into the cashbox job state and out again, and shows or hides the
 * cashier panel. Using it a second time leaves. On the host or in single player, ownership is
 * written straight to the conveyor. A client instead sends a "CC|" JSON command and lets the host
 * record it.
 */
using UnityEngine;

public class CashierJobObject : InterractObject
{
    [SerializeField] private Conveer conveer;
    [SerializeField] private PlayerState cashboxState;
    [SerializeField] private GameObject cashierPanel;

    public override void Interract()
    {
        PlayerJobStates playerJobStates = CurrentPlayerInterractContext.PlayerJobStates;
        if (playerJobStates.CurrentState == cashboxState)
        {
            LeaveCashier(playerJobStates);
            return;
        }

        // If the conveyor says the local player cannot use the cashier, the object does nothing:
        // no state change, panel or message.
        if (!conveer.CanPlayerUseCashier(CoopLanRuntime.LocalPlayerId))
        {
            return;
        }

        playerJobStates.SetState(cashboxState);
        cashierPanel.SetActive(true);
        if (CoopLanRuntime.IsClient)
        {
            SendCashierCommand("enterCashier");
        }
        else
        {
            conveer.SetCashierOwner(CoopLanRuntime.LocalPlayerId);
        }
    }

    public override bool CheckInterractable()
    {
        PlayerState currentState = CurrentPlayerInterractContext.PlayerJobStates.CurrentState;
        // It also stays usable while the player is at the cashbox, so the same object can be used
        // to leave.
        return currentState.CanCashboxWork || currentState == cashboxState;
    }

    /// <summary>
    /// Leaving the trigger ends cashier work only if the player is currently at the cashbox.
    /// </summary>
    public override void LeaveInterract()
    {
        PlayerJobStates playerJobStates = CurrentPlayerInterractContext.PlayerJobStates;
        if (playerJobStates.CurrentState == cashboxState)
        {
            LeaveCashier(playerJobStates);
        }
    }

    private void LeaveCashier(PlayerJobStates playerJobStates)
    {
        playerJobStates.SetNormalState();
        cashierPanel.SetActive(false);
        if (CoopLanRuntime.IsClient)
        {
            SendCashierCommand("leaveCashier");
        }
        else
        {
            conveer.ClearCashierOwner(CoopLanRuntime.LocalPlayerId);
        }
    }

    private void SendCashierCommand(string action)
    {
        // With no SendClientMessage callback set, the `?.` means nothing is sent.
        CoopLanRuntime.SendClientMessage?.Invoke("CC|" + JsonUtility.ToJson(new ConveyorCommandPacket
        {
            action = action,
            playerId = CoopLanRuntime.LocalPlayerId
        }));
    }
}
