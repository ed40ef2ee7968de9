/// <summary>
/// Five player activities: walking, washing, cashbox work, carrying and waiting.
/// </summary>
public enum PlayerStateType
{
    Walk,
    Wash,
    CashboxWork,
    Carry,
    Wait
}
