/// <summary>
/// Single-method contract that returns a PlayerState from the implementing item.
/// </summary>
public interface ItemPlayerState
{
    PlayerState getPlayerState();
}
