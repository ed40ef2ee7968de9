/// <summary>
/// Contract for id-bearing objects that produce and reload saved state strings.
/// </summary>
public interface ISaveStateObject
{
    int id { get; }
    bool save { get; }
    bool InitializateOnPlay { get; }
    void Init();
    void LoadState(int ID = -1);
    string GetState();
    string GetPrefabName();
}
