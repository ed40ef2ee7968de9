/// <summary>
/// Contract for panels that can be shown, closed and given a blocker.
/// </summary>
public interface IBlockPanel
{
    void CloseBlockPanel();
    void ShowBlockPanel();
    void SetPanelsScreenBlock(PanelsScreenBlocks blocker);
}
