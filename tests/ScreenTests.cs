/*
 * Scene tests that drive the menu and market scenes through Host and check what the player sees on
 * screen. They cover menu buyers walking and being removed, the runtime error console capturing
 * logs, the camera following the player and briefly framing the tutorial buyer, and Escape closing
 * panels one at a time. Each test builds or starts a scene, advances time with Wait or WaitUntil,
 * and then asserts on found objects, their text and the player's state.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ScreenTests : SceneTest
{
    [Fact]
    public void MenuBuyersWalkTheirPathAndAreGoneAtItsEnd()
    {
        MarketScene.BuildMenu();
        Host.StartScene();
        MenuBuyer walker = Object.FindObjectOfType<MenuBuyer>();
        Vector3 start = walker.transform.position;
        Wait(2);
        Assert.True(walker.transform.position.x > start.x);
        // Unity's overloaded == makes a destroyed object compare equal to null, so this passes
        // once the walker is destroyed at the end of its path.
        WaitUntil(() => walker == null, 15);
    }

    [Fact]
    public void ErrorConsoleShowsErrorsWithStackAndWarningsUpToItsLimit()
    {
        MarketScene.Build();
        // A console with no root: its text is what the key shows and hides.
        GameObject bareConsole = new GameObject("BareConsole");
        TMPro.TextMeshProUGUI bareText = new GameObject("BareConsoleText").AddComponent<TMPro.TextMeshProUGUI>();
        bareText.transform.SetParent(bareConsole.transform);
        bareConsole.AddComponent<RuntimeErrorConsoleUI>().Set("outputText", bareText);
        Host.StartScene();
        Assert.False(Shown("ErrorConsolePanel"));
        Assert.False(Shown("BareConsoleText"));
        Host.Press("BackQuote");
        Assert.True(Shown("ErrorConsolePanel"));
        // This error is already logged during scene start, before the test logs anything.
        Assert.Contains("Error: Not Found a save file", Text("ErrorConsoleText"));
        Assert.Contains("Error: Not Found a save file", Text("BareConsoleText"));

        Debug.LogError("shelf fell");
        Debug.LogWarning("floor wet");
        Debug.Log("door opened");
        // The short wait lets the logged messages reach the console text.
        Wait(0.1f);
        string console = Text("ErrorConsoleText");
        Assert.Contains("Error: shelf fell\n   at ", console);
        Assert.Contains("Warning: floor wet", console);
        Assert.DoesNotContain("door opened", console);

        for (int i = 0; i < 60; i++)
        {
            Debug.LogError("e" + i);
        }
        Wait(0.1f);
        console = Text("ErrorConsoleText");
        // After 60 new errors, exactly 50 Error entries remain, e10 to e59. So e59 is present and
        // e9 is gone, which means the oldest entries are dropped first.
        Assert.Equal(50, console.Split("] Error: ").Length - 1);
        Assert.Contains("Error: e59\n", console);
        Assert.DoesNotContain("Error: e9\n", console);

        Click("ErrorConsoleClear");
        Assert.Equal("", Text("ErrorConsoleText"));
        Host.Press("BackQuote");
        Assert.False(Shown("ErrorConsolePanel"));
    }

    [Fact]
    public void CameraFollowsThePlayerAndShowsTheTutorialBuyerForItsTime()
    {
        StartMarket();
        Transform camera = Find("Main Camera").transform;
        Player.transform.position = new Vector3(3, 1, 0);
        Wait(0.1f);
        Assert.Equal(new Vector3(3, 1, -10), camera.position);

        Go("TutorialTrigger");
        BuyRack("VegetablesRack");
        TakeBox("Vegetables", 5);
        Supply("VegetablesRack");
        Transform buyer = GameObject.FindGameObjectWithTag("TutorialBuyer").transform;
        // Vector2.Distance ignores z, so only the camera's screen-plane position is compared with
        // the buyer's.
        Assert.True(Vector2.Distance(buyer.position, camera.position) < 0.5f);
        Wait(3);
        Assert.Equal(new Vector3(-4, 2, -10), camera.position);
    }

    [Fact]
    public void EscapeClosesTheLastShownPanelAndRunsItsCloseEvent()
    {
        StartMarket();
        Go("Storage");
        Interract();
        Click("BoxCellButton");
        Assert.True(Shown("TakePanel"));
        // Only the most recently shown panel, TakePanel, closes. The player stays in Wait while
        // StoragePanel is still open.
        Host.Press("Escape");
        Assert.False(Shown("TakePanel"));
        Assert.True(Shown("StoragePanel"));
        Assert.Equal(PlayerStateType.Wait, Job.CurrentState.StateType);
        Host.Press("Escape");
        Assert.False(Shown("StoragePanel"));
        // Closing the storage panel runs its close event, which returns the player to Walk.
        Assert.Equal(PlayerStateType.Walk, Job.CurrentState.StateType);

        TakeBox("Milk", 2);
        // With a box taken, two more presses must leave the player carrying it.
        Host.Press("Escape");
        Host.Press("Escape");
        Assert.Equal(PlayerStateType.Carry, Job.CurrentState.StateType);
    }
}
