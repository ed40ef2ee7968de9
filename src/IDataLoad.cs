/// <summary>
/// Implemented by components that restore state from GameData and report an integer.
/// </summary>
public interface IDataLoad
{
    void Load(GameData gameData);
    int GetInitPlace();
}
