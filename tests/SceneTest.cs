/*
 * Base class for the scene tests. The constructor points saves at a fresh temp folder, hooks the
 * log and picks single-player. Dispose unloads the scene, unhooks the log, clears co-op settings,
 * deletes the folder and fails the test if any exception was logged. The helpers turn player
 * actions into touches, key presses and clicks, and read state by object name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scripts keep static state: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene (the program's own builder), drives it as a player would and unloads it.
public abstract class SceneTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "market-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Every logged message that is not an exception, for tests to assert on; exceptions go to a
    /// separate list that fails the test in Dispose.
    /// </summary>
    protected readonly List<string> Errors = new List<string>();
    private readonly List<string> exceptions = new List<string>();
    /// <summary>
    /// The object Go last touched; it is untouched before the next one, so the player is never
    /// inside two triggers at once.
    /// </summary>
    private GameObject contact;

    protected SceneTest()
    {
        Directory.CreateDirectory(SaveDir);
        Application.persistentDataPath = SaveDir;
        // The threaded event also receives logs from network threads, which is why OnLog locks.
        Application.logMessageReceivedThreaded += OnLog;
        CoopLanConnectionSettings.SetSinglePlayer();
        Host.Seed(7);
    }

    public void Dispose()
    {
        // Unloading before unhooking the log lets exceptions raised during unloading still fail
        // the test.
        Host.Unload();
        Application.logMessageReceivedThreaded -= OnLog;
        CoopLanConnectionSettings.Clear();
        Directory.Delete(SaveDir, true);
        Assert.Empty(exceptions);
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Errors is the lock for both lists because the log event can fire on several threads.
        lock (Errors)
        {
            (type == LogType.Exception ? exceptions : Errors).Add(condition);
        }
    }

    protected static void StartMarket()
    {
        MarketScene.Build();
        Host.StartScene();
    }

    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    protected static PlayerJobStates Job => PlayerJobStates.instance;

    protected static MoneyManager Money => Object.FindObjectOfType<MoneyManager>();

    protected static GameObject Find(string name) => Program.Find(name);

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static string Text(string name) => Get<TextMeshProUGUI>(name).text;

    protected static bool Shown(string name) => Find(name) != null;

    protected static void Wait(float seconds) => Host.Run(seconds);

    protected static void Interract() => Host.Press("Interract");

    protected static void Click(string name) => Assert.True(Host.Click(Find(name)), "click " + name);

    // Runs game time until the condition holds, at most the given seconds.
    protected static void WaitUntil(Func<bool> condition, float maxSeconds)
    {
        // The condition is checked before each 0.5 s step, so maxSeconds 30 allows 60 steps before
        // the assert fails.
        for (float waited = 0; !condition(); waited += 0.5f)
        {
            Assert.True(waited < maxSeconds, "still waiting after " + maxSeconds + " s");
            Wait(0.5f);
        }
    }

    protected void Go(string name)
    {
        if (contact != null)
        {
            Host.Untouch(Player, contact);
        }
        contact = Find(name);
        Player.transform.position = contact.transform.position;
        Assert.True(Host.Touch(Player, contact), "touch " + name);
    }

    protected void BuyRack(string rack)
    {
        Go(rack);
        Interract();
        Click("BuyRackButton");
    }

    protected void TakeBox(string product, int amount)
    {
        Go("Storage");
        Interract();
        // IndexOf is 0-based and the cell buttons are numbered from 1, hence cell + 1.
        int cell = Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.name == "BoxCellName").Select(t => t.text).ToList().IndexOf(product);
        Click("BoxCellButton#" + (cell + 1));
        Get<UnityEngine.UI.Slider>("TakeSlider").value = amount;
        Click("TakeButton");
    }

    protected void Supply(string rack)
    {
        Go(rack + "Supply");
        Interract();
        // 2.5 s of game time lets the supplying finish.
        Wait(2.5f);
    }

    // At the cashbox: scans each product on the conveyor, then checks its code.
    protected static void ScanAll()
    {
        Conveer conveer = Object.FindObjectOfType<Conveer>();
        WaitUntil(conveer.CanCheckProductNow, 60);
        foreach (Transform product in Find("ProductsArea").GetComponentsInChildren<Transform>().Where(t => t.name == "Product(Clone)").ToList())
        {
            Assert.True(Host.Click(product.gameObject));
            Click("Code");
        }
    }

    protected static RackProductsInfo Rack(string rack) => Get<RackProductsInfo>(rack);

    /// <summary>
    /// Sums every storage entry of that type, giving 0 when there is none.
    /// </summary>
    protected static int Stock(ProductType type) => Object.FindObjectOfType<BoxStorage>().GetProducts().Where(p => p.productType == type).Sum(p => p.amount);

    /// <summary>
    /// Null when nothing is selected or when the selected item is not an ItemBox.
    /// </summary>
    protected static ItemBox CarriedBox => Inventory.instance.SelectedItem as ItemBox;
}
