using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CleaningTests : SceneTest
{
    private static DirtSpawner Spawner => Object.FindObjectOfType<DirtSpawner>();

    [Fact]
    public void DirtSpawnsOnFreeSpotsAndNotifiesAtHalf()
    {
        StartMarket();
        Assert.Equal(0f, Spawner.DirtPercent);
        WaitUntil(() => Spawner.DirtPercent > 0, 40);
        // Each dirt fills one of the four spawns, so a single dirt reads as 0.25.
        Assert.Equal(0.25f, Spawner.DirtPercent);
        Dirt dirt = Object.FindObjectOfType<Dirt>();
        Assert.Contains(Spawner.GetSpawns(), s => s.SpawnedDirt == dirt && s.transform.position == dirt.transform.position);

        WaitUntil(() => Spawner.DirtPercent >= 0.5f, 60);
        // The notification's text is its key as it stands.
        Assert.Equal("dirt50Key", Text("Natification(Clone)"));
        WaitUntil(() => Spawner.DirtPercent >= 1f, 120);
        // A further minute at 100% must spawn nothing more: still four dirts, each on a different
        // spawn.
        Wait(60);
        Assert.Equal(4, Object.FindObjectsOfType<Dirt>().Length);
        Assert.Equal(4, Spawner.GetSpawns().Select(s => s.SpawnedDirt).Distinct().Count());
    }

    [Fact]
    public void TheMopFromStorageWashesDirtAndADroppedMopReturns()
    {
        StartMarket();
        WaitUntil(() => Spawner.DirtPercent > 0, 40);
        Go("Dirt(Clone)");
        // Without the mop, interacting with dirt leaves it in place.
        Interract();
        Wait(2);
        Assert.Equal(0.25f, Spawner.DirtPercent);

        Go("MopStorage");
        Interract();
        Assert.Equal(PlayerStateType.Wash, Job.CurrentState.StateType);
        Assert.False(Shown("MopInStorage"));
        Assert.Equal("Mop", Inventory.instance.SelectedItem.itemData.name);
        Go("Dirt(Clone)");
        Interract();
        // Washing holds the player in Wait; afterwards the dirt is gone and the state returns to
        // Wash.
        Assert.Equal(PlayerStateType.Wait, Job.CurrentState.StateType);
        Wait(1.5f);
        Assert.Empty(Object.FindObjectsOfType<Dirt>());
        Assert.Equal(0f, Spawner.DirtPercent);
        Assert.Equal(PlayerStateType.Wash, Job.CurrentState.StateType);

        Host.Press("Drop");
        Assert.True(Shown("MopDropped(Clone)"));
        Assert.Equal(PlayerStateType.Walk, Job.CurrentState.StateType);
        // A dropped mop goes back to storage by itself within 11 seconds.
        Wait(11);
        Assert.False(Shown("MopDropped(Clone)"));
        Assert.True(Shown("MopInStorage"));
    }
}
