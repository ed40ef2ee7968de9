/*
 * Asset describing one player state: its type, the actions it permits (moving, washing, cashbox
 * work, carrying), and the animation name and optional vector that PlayerJobStates applies on
 * entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerState", menuName = "Player")]
public class PlayerState : ScriptableObject
{
    public PlayerStateType StateType;
    [field: SerializeField] public bool CanMove { get; private set; }

    [field: SerializeField] public bool CanWashing { get; private set; }

    [field: SerializeField] public bool CanCashboxWork { get; private set; }

    [field: SerializeField] public bool CanCarry { get; private set; }

    [field: SerializeField] public string AnimationName { get; private set; }
    /// <summary>
    /// Vector3.zero makes PlayerJobStates use the name-only animation call.
    /// </summary>
    [field: SerializeField] public Vector3 AnimationVector { get; private set; }
}
