/*
 * Bundles the player, market, scene-object and tutorial snapshots into one serializable root,
 * which SaveSystem writes to and reads from a single file.
 */
using System;

[Serializable]
public class GameData
{
    public PlayerData playerData;
    public MarketData marketData;
    public ObjectsData objectsData;
    public TutorialData tutorialData;

    public GameData(PlayerData PlayerData, MarketData MarketData, ObjectsData ObjectsData, TutorialData TutorialData)
    {
        marketData = MarketData;
        objectsData = ObjectsData;
        playerData = PlayerData;
        tutorialData = TutorialData;
    }
}
