/*
 * Drives the game's LAN co-op over loopback TCP, with the test acting either as a remote player
 * against the game as host or as the host for the game as client. Connection settings must be
 * chosen before StartMarket, since connecting happens while the scene starts. Each Peer reads
 * lines on its own thread into a queue that Next drains. The game only advances while the test
 * runs frames, so network effects are awaited through Deliver, which alternates real sleeps with
 * short frame runs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CoopTests : SceneTest
{
    // A raw TCP peer speaking the game's line protocol.
    private sealed class Peer : IDisposable
    {
        private readonly TcpClient client;
        private readonly StreamWriter writer;
        /// <summary>
        /// Filled by the reader thread and drained by Next; a line Next skips is taken off for
        /// good, so a later Next cannot find it.
        /// </summary>
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public Peer(TcpClient connected)
        {
            client = connected;
            // AutoFlush puts each Send on the wire at once; without it lines would sit in the
            // writer's buffer and the game would not see them.
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            StreamReader reader = new StreamReader(client.GetStream());
            // A background thread, so a connection left open cannot keep the test process alive;
            // ReadLine returns null when the far side closes and throws once Dispose closes the
            // socket, and either one ends the loop.
            new Thread(() =>
            {
                try
                {
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        lines.Add(line);
                    }
                }
                catch (Exception)
                {
                    // the connection closed
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Connects and sends the greeting as the first line; the ping test passes MLAN_PING to get
        /// a one-line reply instead of a player slot.
        /// </summary>
        public static Peer Join(int port, string hello = "MLAN_HELLO")
        {
            Peer peer = new Peer(new TcpClient("127.0.0.1", port));
            peer.Send(hello);
            return peer;
        }

        public void Send(string line) => writer.WriteLine(line);

        /// <summary>
        /// The 5 s limit applies to each take, not to the whole search, so a steady flow of other
        /// lines keeps it looking; an empty prefix returns the very next line.
        /// </summary>
        public string Next(string prefix)
        {
            while (lines.TryTake(out string line, 5000))
            {
                if (line.StartsWith(prefix))
                {
                    return line;
                }
            }
            throw new TimeoutException("no " + prefix + " line");
        }

        public void Dispose() => client.Close();
    }

    // Frames run far faster than the wall clock: frames go on until the lines on the way have arrived.
    private static void Deliver(Func<bool> arrived)
    {
        // At most 250 tries of a 20 ms sleep plus 0.02 s of game time, about 5 s of wall clock,
        // before the assert fails.
        for (int tries = 0; !arrived(); tries++)
        {
            Assert.True(tries < 250, "lines not delivered");
            Thread.Sleep(20);
            Wait(0.02f);
        }
        Wait(0.1f);
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void HostAnswersPeersSendsSnapshotsRunsTheirCommandsAndDropsThemOnLeave()
    {
        int port = FreePort();
        CoopLanConnectionSettings.SetHost(port);
        StartMarket();
        Assert.True(CoopLanRuntime.IsHost);
        using (Peer ping = Peer.Join(port, "MLAN_PING"))
        {
            // A ping gets MLAN_PONG and takes no player id, since the next joiner is still player
            // 1.
            Assert.Equal("MLAN_PONG", ping.Next(""));
        }

        using Peer peer = Peer.Join(port);
        // The host counts as player 0, so the first joiner is player 1.
        Assert.Equal("PA|{\"playerId\":1,\"maxPlayers\":4}", peer.Next("PA|"));
        using Peer second = Peer.Join(port);
        using Peer third = Peer.Join(port);
        Assert.Equal("PA|{\"playerId\":3,\"maxPlayers\":4}", third.Next("PA|"));
        // Ids 0 to 3 fill maxPlayers 4, so a fourth joiner is turned away with MLAN_ROOM_FULL.
        using (Peer full = Peer.Join(port))
        {
            Assert.Equal("MLAN_ROOM_FULL", full.Next(""));
        }

        Wait(1);
        // Each prefix must be seen at least once, in any order, including a PI line for player 0;
        // lines that match none are dropped, and only Next's 5 s per line bounds the loop.
        var snapshots = new System.Collections.Generic.List<string> { "BS|", "CS|", "BXS|", "DS|", "DTS|", "RS|", "WS|", "OS|", "PI|{\"playerId\":0" };
        while (snapshots.Count > 0)
        {
            string line = peer.Next("");
            snapshots.RemoveAll(prefix => line.StartsWith(prefix));
        }

        TaxManager taxes = Object.FindObjectOfType<TaxManager>();
        // Three tax days bring the electricity tax due, and the payTax command below pays it down
        // to 0$.
        for (int day = 0; day < 3; day++)
        {
            taxes.AddTaxDay();
        }
        Object.FindObjectOfType<DirtSpawner>().SpawnDirt(0);
        Conveer conveer = Object.FindObjectOfType<Conveer>();
        Product product = Singleton<ProductsInformation>.Instance.Products[1].Products[0];
        conveer.BeginProductsLoading(2);
        conveer.AddProductToConveer(product, 10);
        conveer.AddProductToConveer(product, 10);
        conveer.EndProductsLoading();

        peer.Send("RC|" + JsonUtility.ToJson(new RackCommandPacket { action = "buy", rackIndex = 0 }));
        peer.Send("BXC|" + JsonUtility.ToJson(new BoxCommandPacket { action = "takeStorage", productType = ProductType.Vegetables, amount = 3 }));
        peer.Send("BXC|" + JsonUtility.ToJson(new BoxCommandPacket { action = "putStorage", productType = ProductType.Meat, amount = 2 }));
        peer.Send("DTC|" + JsonUtility.ToJson(new DayTaxCommandPacket { action = "payTax", taxType = 0 }));
        peer.Send("DC|" + JsonUtility.ToJson(new DirtCommandPacket { spawnIndex = 0 }));
        peer.Send("CC|" + JsonUtility.ToJson(new ConveyorCommandPacket { action = "check", playerId = 1 }));
        // The truck gets one box of 10 milk before the unload command, so unloading adds 10 to the
        // milk stock.
        Object.FindObjectOfType<Truck>().SetBoxes(new[] { new BoxInfo(ProductType.Milk, 10) });
        peer.Send("OC|" + JsonUtility.ToJson(new OrderCommandPacket { action = "order", productType = ProductType.Vegetables }));
        peer.Send("OC|" + JsonUtility.ToJson(new OrderCommandPacket { action = "unload" }));
        peer.Send("PI|" + JsonUtility.ToJson(new PlayerNetworkPacket { playerId = 1, x = 2, y = 3 }));
        // Waiting on the avatar from the last line sent serves as the sign that the earlier
        // commands have arrived.
        Deliver(() => Shown("RemotePlayer(Clone)"));

        Assert.True(Get<RackUpgrade>("VegetablesRack").RackBuyed);
        Assert.Equal(800f, Money.Money);
        Assert.Single(Object.FindObjectOfType<OrderManager>().GetOrder());
        // 9 is the vegetable stock after taking 3, 22 the milk stock after unloading the truck's
        // 10, and 8 the meat stock after putting 2 back.
        Assert.Equal(9, Stock(ProductType.Vegetables));
        Assert.Equal(22, Stock(ProductType.Milk));
        Assert.Equal(8, Stock(ProductType.Meat));
        Assert.Equal("0$", Text("ElectricityTax"));
        Assert.Empty(Object.FindObjectsOfType<Dirt>());
        Assert.Equal(1, conveer.BuildNetworkSnapshot().checkedProducts);
        Assert.Equal(new Vector3(2, 3, 0), Find("RemotePlayer(Clone)").transform.position);

        peer.Send("PL|1");
        Deliver(() => !Shown("RemotePlayer(Clone)"));
    }

    // Plays the host for a client: accepts it and assigns it player 2.
    private Peer StartClient()
    {
        // Port 0 picks a free port; accepting runs on another task because StartMarket, on this
        // thread, is where the game connects and takes its player id.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task<Peer> accepted = Task.Run(() =>
        {
            Peer peer = new Peer(listener.AcceptTcpClient());
            peer.Next("MLAN_HELLO");
            peer.Send("PA|{\"playerId\":2,\"maxPlayers\":4}");
            return peer;
        });
        CoopLanConnectionSettings.SetClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        StartMarket();
        listener.Stop();
        Assert.Equal(2, CoopLanRuntime.LocalPlayerId);
        return accepted.Result;
    }

    [Fact]
    public void ClientAppliesTheHostsSnapshotsAndSendsItsActionsAsCommands()
    {
        using Peer host = StartClient();
        Wait(0.2f);
        host.Next("RSQ|");
        host.Send("RS|{\"racks\":[{\"isBuyed\":true,\"level\":2,\"productsInRack\":4},{\"isBuyed\":false},{\"isBuyed\":false}]}");
        // time 600 shows as 10:00 (600 / 60 hours), and 1200 below is the 20:00 day end; storage
        // lists only 7 milk, so the snapshot replaces the whole stock and vegetables read 0.
        host.Send("WS|{\"money\":555,\"marketScore\":300,\"statistics\":{\"Renevue\":40},\"time\":{\"day\":3,\"time\":600},\"storageProducts\":[{\"amount\":7,\"productType\":2}]}");
        host.Send("BS|{\"buyers\":[{\"networkId\":5,\"prefabId\":1,\"x\":1,\"y\":1,\"queueInConveerId\":999}]}");
        host.Send("BXS|{\"droppedBoxes\":[{\"networkId\":3,\"productType\":1,\"amount\":2,\"x\":-1,\"y\":-1}]}");
        host.Send("DS|{\"dirts\":[{\"spawned\":true,\"spriteIndex\":1},{\"spawned\":false},{\"spawned\":false},{\"spawned\":false}]}");
        host.Send("DTS|{\"taxDay\":1,\"taxes\":[{\"taxName\":\"electricity\",\"taxValue\":50},{\"taxName\":\"rent\",\"taxValue\":0}]}");
        host.Send("OS|{\"orders\":[{\"orderType\":1,\"orderCount\":10}],\"secondsToDelivery\":30,\"truckBoxes\":[{\"boxProductType\":2,\"productsInBox\":10}]}");
        host.Send("PI|{\"playerId\":0,\"x\":3,\"y\":3}");
        Deliver(() => Shown("RemotePlayer(Clone)"));

        RackUpgrade rack = Get<RackUpgrade>("VegetablesRack");
        Assert.True(rack.RackBuyed);
        Assert.Equal(2, rack.RackLevel);
        Assert.Equal(4, Rack("VegetablesRack").ProductsInRack);
        Assert.Equal(":555.0$", Text("MoneyText"));
        Assert.True(Shown("MeatRack"));
        Assert.Equal(40f, MarketStats.instance.MoneyStatistics.Renevue);
        Assert.Equal("dayKey 3", Text("DayText"));
        Assert.Equal("10:00", Text("TimeText"));
        Assert.Equal(7, Stock(ProductType.Milk));
        Assert.Equal(0, Stock(ProductType.Vegetables));
        Assert.True(Shown("Buyer2(Clone)"));
        Assert.Equal(2, Object.FindObjectOfType<BoxDropped>().Amount);
        Assert.Equal("dirt stain", Get<SpriteRenderer>("Dirt(Clone)").sprite.name);
        Assert.Equal("50$", Text("ElectricityTax"));
        Assert.Equal(new Vector3(3, 3, 0), Find("RemotePlayer(Clone)").transform.position);
        Assert.Equal(30, Object.FindObjectOfType<OrderManager>().GetSecondsToDelivery());
        Assert.True(Shown("TruckBoxes"));

        // These actions only send commands: the client changes nothing itself, so rack, money, tax
        // and milk stock keep the snapshot's values until the host answers.
        BuyRack("MilkRack");
        Click("PayElectricity");
        Click("OrderVegetables");
        Go("Truck");
        Interract();
        Wait(0.1f);
        Assert.Equal("RC|{\"action\":\"buy\",\"rackIndex\":1}", host.Next("RC|"));
        Assert.Equal("DTC|{\"action\":\"payTax\",\"taxType\":0}", host.Next("DTC|"));
        Assert.Equal("OC|{\"action\":\"order\",\"productType\":1}", host.Next("OC|"));
        // JsonUtility writes every field, so the unload command carries productType 0 though none
        // was set.
        Assert.Equal("OC|{\"action\":\"unload\",\"productType\":0}", host.Next("OC|"));
        Assert.False(Get<RackUpgrade>("MilkRack").RackBuyed);
        Assert.Equal(555f, Money.Money);
        Assert.Equal("50$", Text("ElectricityTax"));
        Assert.Equal(7, Stock(ProductType.Milk));

        TakeBox("Milk", 2);
        Go("Storage");
        Interract();
        Wait(0.1f);
        Assert.StartsWith("BXC|{\"action\":\"takeStorage\"", host.Next("BXC|"));
        Assert.Equal("BXC|{\"action\":\"putStorage\",\"networkId\":0,\"productType\":2,\"amount\":2,\"x\":0.0,\"y\":0.0,\"rackIndex\":0}", host.Next("BXC|"));

        host.Send("BS|{\"buyers\":[]}");
        // An empty buyers list and isDayEnded let the end-day panel show; Revenue still reads 40
        // although this line's statistics are empty.
        host.Send("WS|{\"statistics\":{},\"time\":{\"day\":3,\"time\":1200,\"isDayEnded\":true},\"storageProducts\":[]}");
        Deliver(() => Shown("EndDayPanel"));
        Assert.Equal("40", Text("Revenue"));
        Click("StartNewDay");
        // After StartNewDay and a minute of game time there is exactly one Dirt, the count the DS
        // snapshot set up.
        Wait(60);
        Assert.Equal("DTC|{\"action\":\"startNewDay\",\"taxType\":0}", host.Next("DTC|"));
        Assert.Single(Object.FindObjectsOfType<Dirt>());
    }

    [Fact]
    public void ClientKeepsItsConveyorWhileScanningAndShortlyAfterItsCheck()
    {
        using Peer host = StartClient();
        string products = "\"productsInConveer\":2,\"expectedProductsInConveer\":2,\"activeCashierPlayerId\":-1,\"products\":["
            + "{\"productName\":\"Vegetables A\",\"colorA\":1,\"imageAlpha\":1},{\"productName\":\"Vegetables B\",\"colorA\":1,\"imageAlpha\":1}]";
        string codeHidden = "CS|{\"snapshot\":{" + products + "}}";
        string codeShown = "CS|{\"snapshot\":{\"codePanelActive\":true,\"isCodeChecking\":true," + products + "}}";
        host.Send(codeHidden);
        Deliver(() => Object.FindObjectOfType<Conveer>().BuildNetworkSnapshot().productsInConveer == 2);
        Go("Cashbox");
        Interract();
        Wait(0.1f);
        Assert.Equal("CC|{\"action\":\"enterCashier\",\"playerId\":2}", host.Next("CC|"));
        Transform area = Find("ProductsArea").transform;
        Assert.Equal(2, area.childCount);

        // With a product picked, a snapshot with the code hidden does not hide the local code
        // panel.
        Assert.True(Host.Click(area.GetChild(0).gameObject));
        host.Send(codeHidden);
        Thread.Sleep(300);
        Wait(0.1f);
        Assert.True(Shown("Code"));

        Click("Code");
        Wait(0.02f);
        Assert.Equal("CC|{\"action\":\"check\",\"playerId\":2}", host.Next("CC|"));
        // Checking hides the code at once and sends check; a codeShown snapshot 0.1 s of game time
        // later does not show it again.
        Assert.False(Shown("Code"));
        host.Send(codeShown);
        Thread.Sleep(300);
        Wait(0.1f);
        Assert.False(Shown("Code"));
        Wait(0.5f);
        ProductInConveer reused = area.GetChild(0).GetComponent<ProductInConveer>();
        // After 0.5 s more, snapshots apply again: the Milk names go onto the same
        // ProductInConveer object rather than a new one, and codeShown brings the code back.
        host.Send(codeHidden.Replace("Vegetables", "Milk"));
        Deliver(() => reused.GetProductName() == "Milk A");
        Assert.Equal(1f, reused.GetImageAlpha());
        host.Send(codeShown);
        Deliver(() => Shown("Code"));
    }

    [Fact]
    public void AClientsNewDayBringsTheHostsBuyersAndDirtAgain()
    {
        int port = FreePort();
        CoopLanConnectionSettings.SetHost(port);
        StartMarket();
        GameTime time = Object.FindObjectOfType<GameTime>();
        BuyerSpawner spawner = Object.FindObjectOfType<BuyerSpawner>();
        WaitUntil(() => time.isDayEnded && !spawner.IsBuyersInMarket(), 400);
        using Peer peer = Peer.Join(port);
        // DC commands go to all four dirt spawns and the new day starts with no Dirt, so the dirt
        // awaited below is newly spawned.
        for (int spawn = 0; spawn < 4; spawn++)
        {
            peer.Send("DC|" + JsonUtility.ToJson(new DirtCommandPacket { spawnIndex = spawn }));
        }
        peer.Send("DTC|" + JsonUtility.ToJson(new DayTaxCommandPacket { action = "startNewDay" }));
        Deliver(() => !time.isDayEnded);
        Assert.Empty(Object.FindObjectsOfType<Dirt>());
        WaitUntil(() => spawner.IsBuyersInMarket() && Object.FindObjectsOfType<Dirt>().Length > 0, 60);
    }

    // Joins while the host broadcasts: the player id comes first each time.
    [Fact]
    public void EachJoiningPeerGetsItsPlayerIdBeforeAnyBroadcast()
    {
        int port = FreePort();
        CoopLanConnectionSettings.SetHost(port);
        StartMarket();
        // 200 joins run one after another in the background, each disposed before the next; every
        // first line must be a PA line or the full-room reply, never a snapshot.
        Task joins = Task.Run(() =>
        {
            for (int i = 0; i < 200; i++)
            {
                using Peer peer = Peer.Join(port);
                string first = peer.Next("");
                Assert.True(first.StartsWith("PA|") || first == "MLAN_ROOM_FULL", first);
            }
        });
        while (!joins.IsCompleted)
        {
            Wait(0.02f);
        }
        // A failed assert or a timeout inside the task shows up here as its exception.
        Assert.Null(joins.Exception);
    }
}
