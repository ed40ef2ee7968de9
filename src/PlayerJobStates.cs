/*
 * Tracks which PlayerState asset the player is in and keeps the animation flags in step with it.
 * SetState switches off the outgoing state's animation, records that state as previous, then
 * switches on the incoming one. The wait, normal and return helpers all go through SetState, so
 * previousState only ever holds one step of history.
 */
using UnityEngine;

public class PlayerJobStates : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the first instance whose Start runs; later instances leave it unchanged.
    /// </summary>
    public static PlayerJobStates instance;

    #region Expose in inspector

    [SerializeField] private PlayerAnimation playerAnimation;

    [SerializeField] private PlayerUI UI;

    #endregion

    #region Expose in inspector statesList

    [field: SerializeField] public PlayerState CurrentState { get; private set; }

    [field: SerializeField] public PlayerState WaitState { get; private set; }

    [field: SerializeField] public PlayerState NormalState { get; private set; }

    [field: SerializeField] public PlayerState WashingState { get; private set; }

    #endregion

    private PlayerState previousState;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    #region Public API

    public void SetState(PlayerState state)
    {
        // A null state or an empty animation name skips the animation call, both when leaving and
        // when entering a state.
        if (CurrentState != null && !string.IsNullOrEmpty(CurrentState.AnimationName))
        {
            playerAnimation.SetAnimationProperties(CurrentState.AnimationName, false);
        }

        // Сохраняем предыдущее состояние
        previousState = CurrentState;

        // Устанавливаем новое состояние
        CurrentState = state;

        if (state != null && !string.IsNullOrEmpty(state.AnimationName))
        {
            // A state with a non-zero AnimationVector uses the vector overload, and the return
            // below keeps the name-only call from running as well.
            if (state.AnimationVector != Vector3.zero)
            {
                playerAnimation.SetAnimationProperties(
                    state.AnimationVector,
                    state.AnimationName,
                    true
                );
                return;
            }

            playerAnimation.SetAnimationProperties(state.AnimationName, true);
        }
    }

    //Wait
    public void SetWaitState()
    {
        SetState(WaitState);
        // Runs after SetState, so this zero-vector call is always the last animation update for
        // the wait state.
        playerAnimation.SetAnimationProperties(Vector3.zero);
    }

    public void SetNormalState()
    {
        SetState(NormalState);
    }

    public void ReturnPreviousState()
    {
        // SetState overwrites previousState with the state being left, so two calls in a row
        // switch back and forth between the same two states.
        SetState(previousState);
    }

    public string GetCurrentAnimationName()
    {
        if (CurrentState == null) return null;

        return CurrentState.AnimationName;
    }

    #endregion
}
