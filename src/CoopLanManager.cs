/*
 * Runs a line-based TCP session in which one host accepts client players and relays per-module
 * sync messages. Background threads accept connections and read lines into a capped concurrent
 * queue. Update drains that queue on the main thread and hands every line to each sync module,
 * which acts on the prefixes it owns. FixedUpdate collects module messages plus lines queued
 * through CoopLanRuntime.SendClientMessage. It sends them to all clients on the host, or to the
 * single host socket on a client. StopNetworking tears everything down and runs at the start of
 * StartHost and StartClient, so either can be called again to restart.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class CoopLanManager : MonoBehaviour
{
    [Header("Mode")]
    [SerializeField] private bool startAsHost = true;
    [SerializeField] private string hostAddress = "127.0.0.1";
    [SerializeField] private int port = 7777;
    /// <summary>
    /// This is the total slot count including the host. AllocatePlayerId clamps it to 2..4, and a
    /// client overwrites it with the value the host sends.
    /// </summary>
    [SerializeField] private int maxPlayers = 4;

    [Header("Modules")]
    [SerializeField] private CoopLanPlayerSync playerSync;
    [SerializeField] private CoopLanBuyerSync buyerSync;
    [SerializeField] private CoopLanConveyorSync conveyorSync;
    [SerializeField] private CoopLanRackSync rackSync;
    [SerializeField] private CoopLanWorldStateSync worldStateSync;
    [SerializeField] private CoopLanOrderSync orderSync;
    [SerializeField] private CoopLanBoxSync boxSync;
    [SerializeField] private CoopLanDirtSync dirtSync;
    [SerializeField] private CoopLanDayTaxSync dayTaxSync;
    private TcpListener listener;
    private TcpClient client;
    private StreamReader reader;
    private StreamWriter writer;
    private Thread networkThread;
    /// <summary>
    /// These are volatile because background threads write them while Update and FixedUpdate read
    /// them.
    /// </summary>
    private volatile bool isRunning;
    private volatile bool isConnected;
    private volatile string connectionStatus = "Idle";
    /// <summary>
    /// Tracked beside the queue and changed with Interlocked, so EnqueueIncomingLine can cap the
    /// backlog without counting the queue.
    /// </summary>
    private int incomingLineCount;

    private readonly ConcurrentQueue<string> incomingLines = new ConcurrentQueue<string>();
    private readonly ConcurrentQueue<string> outgoingLines = new ConcurrentQueue<string>();
    /// <summary>
    /// Host-side list of joined clients. The accept thread, per-client read threads and the main
    /// thread all touch it, so every access goes through hostClientsLock.
    /// </summary>
    private readonly List<HostClientConnection> hostClients = new List<HostClientConnection>();
    private readonly object hostClientsLock = new object();
    private const int MaxIncomingQueue = 512;

    /// <summary>
    /// Payload of the PA| line the host sends after a HELLO. JsonUtility serializes its public
    /// fields because of the Serializable attribute.
    /// </summary>
    [Serializable]
    private class PlayerAssignPacket
    {
        public int playerId;
        public int maxPlayers;
    }

    /// <summary>
    /// Represents one joined client on the host: its assigned id, socket, streams and the thread
    /// reading from it.
    /// </summary>
    private class HostClientConnection
    {
        public int playerId;
        public TcpClient client;
        public StreamReader reader;
        public StreamWriter writer;
        public Thread thread;
    }

    private void Awake()
    {
        // Menu choices override the inspector values. When multiplayer is off, the object is
        // deactivated, so Start, Update and FixedUpdate do not run.
        if (CoopLanConnectionSettings.HasMenuSelection)
        {
            startAsHost = CoopLanConnectionSettings.StartAsHost;
            hostAddress = CoopLanConnectionSettings.HostAddress;
            port = CoopLanConnectionSettings.Port;
            if (!CoopLanConnectionSettings.MultiplayerEnabled)
            {
                CoopLanRuntime.IsActive = false;
                gameObject.SetActive(false);
                return;
            }
        }

        CoopLanRuntime.IsActive = true;
        CoopLanRuntime.IsHost = startAsHost;
        CoopLanRuntime.IsClient = !startAsHost;
        // A client stays at -1 until ReadPlayerAssignment takes the id from the host's PA line.
        CoopLanRuntime.LocalPlayerId = startAsHost ? 0 : -1;
        // Other code can send through this hook. Its lines land in outgoingLines and go out in the
        // next FixedUpdate, after the module messages.
        CoopLanRuntime.SendClientMessage = QueueOutgoingMessage;
    }

    private void Start()
    {
        // Player, buyer and conveyor modules are only looked up on this object and may stay null.
        // The other modules are added when missing.
        if (playerSync == null)
        {
            playerSync = GetComponent<CoopLanPlayerSync>();
        }

        if (buyerSync == null)
        {
            buyerSync = GetComponent<CoopLanBuyerSync>();
        }

        if (conveyorSync == null)
        {
            conveyorSync = GetComponent<CoopLanConveyorSync>();
        }

        if (rackSync == null)
        {
            rackSync = GetComponent<CoopLanRackSync>();
        }

        if (rackSync == null)
        {
            rackSync = gameObject.AddComponent<CoopLanRackSync>();
        }

        if (worldStateSync == null)
        {
            worldStateSync = GetComponent<CoopLanWorldStateSync>();
        }

        if (worldStateSync == null)
        {
            worldStateSync = gameObject.AddComponent<CoopLanWorldStateSync>();
        }

        if (orderSync == null)
        {
            orderSync = GetComponent<CoopLanOrderSync>();
        }

        if (orderSync == null)
        {
            orderSync = gameObject.AddComponent<CoopLanOrderSync>();
        }

        if (boxSync == null)
        {
            boxSync = GetComponent<CoopLanBoxSync>();
        }

        if (boxSync == null)
        {
            boxSync = gameObject.AddComponent<CoopLanBoxSync>();
        }

        if (dirtSync == null)
        {
            dirtSync = GetComponent<CoopLanDirtSync>();
        }

        if (dirtSync == null)
        {
            dirtSync = gameObject.AddComponent<CoopLanDirtSync>();
        }

        if (dayTaxSync == null)
        {
            dayTaxSync = GetComponent<CoopLanDayTaxSync>();
        }

        if (dayTaxSync == null)
        {
            dayTaxSync = gameObject.AddComponent<CoopLanDayTaxSync>();
        }

        // Modules get their host or client role before the connection starts, so it is set before
        // any line is sent or received.
        if (playerSync != null)
        {
            playerSync.Initialize(startAsHost);
        }

        if (buyerSync != null)
        {
            buyerSync.Initialize(startAsHost);
        }

        if (conveyorSync != null)
        {
            conveyorSync.Initialize(startAsHost);
        }

        if (rackSync != null)
        {
            rackSync.Initialize(startAsHost);
        }

        if (worldStateSync != null)
        {
            worldStateSync.Initialize(startAsHost);
        }

        if (orderSync != null)
        {
            orderSync.Initialize(startAsHost);
        }

        if (boxSync != null)
        {
            boxSync.Initialize(startAsHost);
        }

        if (dirtSync != null)
        {
            dirtSync.Initialize(startAsHost);
        }

        if (dayTaxSync != null)
        {
            dayTaxSync.Initialize(startAsHost);
        }

        if (startAsHost)
        {
            StartHost();
        }
        else
        {
            StartClient();
        }
    }

    private void Update()
    {
        if (playerSync != null)
        {
            // Pushed every frame because background threads write the flag and status text.
            playerSync.SetConnectionState(isConnected, connectionStatus);
        }

        string line;
        // Drained on the main thread so modules can touch Unity objects. Each line goes to every
        // module in this order, and each module decides by prefix what to handle.
        while (incomingLines.TryDequeue(out line))
        {
            // Keeps the counter in step with the queue so the cap in EnqueueIncomingLine holds.
            Interlocked.Decrement(ref incomingLineCount);
            if (playerSync != null)
            {
                playerSync.HandleIncomingLine(line);
            }

            if (buyerSync != null)
            {
                buyerSync.HandleIncomingLine(line);
            }

            if (conveyorSync != null)
            {
                conveyorSync.HandleIncomingLine(line);
            }

            if (rackSync != null)
            {
                rackSync.HandleIncomingLine(line);
            }

            if (worldStateSync != null)
            {
                worldStateSync.HandleIncomingLine(line);
            }

            if (orderSync != null)
            {
                orderSync.HandleIncomingLine(line);
            }

            if (boxSync != null)
            {
                boxSync.HandleIncomingLine(line);
            }

            if (dirtSync != null)
            {
                dirtSync.HandleIncomingLine(line);
            }

            if (dayTaxSync != null)
            {
                dayTaxSync.HandleIncomingLine(line);
            }
        }

        if (playerSync != null)
        {
            playerSync.Tick();
        }
    }

    private void FixedUpdate()
    {
        if (!isRunning)
        {
            return;
        }

        // A client that failed to connect or was stopped has no writer, so nothing is built or
        // sent.
        if (!startAsHost && writer == null)
        {
            return;
        }

        try
        {
            // Module messages go out first, in module order, followed by lines queued through the
            // runtime hook.
            List<string> generatedMessages = new List<string>(8);
            if (playerSync != null)
            {
                playerSync.BuildOutgoingMessages(generatedMessages);
            }

            if (buyerSync != null)
            {
                buyerSync.BuildOutgoingMessages(generatedMessages);
            }

            if (conveyorSync != null)
            {
                conveyorSync.BuildOutgoingMessages(generatedMessages);
            }

            if (rackSync != null)
            {
                rackSync.BuildOutgoingMessages(generatedMessages);
            }

            if (worldStateSync != null)
            {
                worldStateSync.BuildOutgoingMessages(generatedMessages);
            }

            if (orderSync != null)
            {
                orderSync.BuildOutgoingMessages(generatedMessages);
            }

            if (boxSync != null)
            {
                boxSync.BuildOutgoingMessages(generatedMessages);
            }

            if (dirtSync != null)
            {
                dirtSync.BuildOutgoingMessages(generatedMessages);
            }

            if (dayTaxSync != null)
            {
                dayTaxSync.BuildOutgoingMessages(generatedMessages);
            }

            for (int i = 0; i < generatedMessages.Count; i++)
            {
                SendLine(generatedMessages[i]);
            }

            string outgoingLine;
            while (outgoingLines.TryDequeue(out outgoingLine))
            {
                SendLine(outgoingLine);
            }
        }
        catch (Exception e)
        {
            // Any exception from a module or a write ends the whole session through
            // StopNetworking.
            Debug.LogWarning("Send failed: " + e.Message);
            StopNetworking();
        }
    }

    public void StartHost()
    {
        StopNetworking();

        try
        {
            // The host is player 0, and clients get ids from 1 upward.
            CoopLanRuntime.LocalPlayerId = 0;
            // Listens on every local interface. If binding fails, for example on a port already in
            // use, the catch stops networking.
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            isRunning = true;
            isConnected = false;
            connectionStatus = "Host waiting on port " + port;

            // Accepting blocks, so it runs on a background thread that does not keep the process
            // alive.
            networkThread = new Thread(HostAcceptLoop);
            networkThread.IsBackground = true;
            networkThread.Start();

            Debug.Log("Host started on port " + port);
        }
        catch (Exception e)
        {
            Debug.LogError("Host start failed: " + e.Message);
            StopNetworking();
        }
    }

    public void StartClient()
    {
        StopNetworking();

        try
        {
            client = new TcpClient();
            client.NoDelay = true;
            // The 5 s limit covers only the handshake: if the host never answers,
            // ReadPlayerAssignment throws instead of waiting forever.
            client.ReceiveTimeout = 5000;
            client.Connect(hostAddress, port);
            SetupStreams(client);
            // The host's accept loop expects exactly this first line before it assigns a slot.
            writer.WriteLine("MLAN_HELLO");
            ReadPlayerAssignment();
            // Zero means no timeout, so the read loop does not fail on a quiet but open
            // connection.
            client.ReceiveTimeout = 0;
            // isRunning is set only after the handshake succeeds, so FixedUpdate sends nothing
            // before the id is known.
            isRunning = true;
            isConnected = true;
            connectionStatus = "Client connected as player " + CoopLanRuntime.LocalPlayerId;

            // A client reads on one background thread, while its writes stay on the main thread in
            // FixedUpdate.
            networkThread = new Thread(ReadLoop);
            networkThread.IsBackground = true;
            networkThread.Start();

            Debug.Log("Connected to host " + hostAddress + ":" + port + " as player " + CoopLanRuntime.LocalPlayerId);
        }
        catch (Exception e)
        {
            Debug.LogError("Client connect failed: " + e.Message);
            StopNetworking();
        }
    }

    /// <summary>
    /// Serves one connection at a time, and each accepted socket must send one handshake line
    /// before the next accept. PING gets PONG, and JOIN_CHECK gets PONG or ROOM_FULL without
    /// reserving a slot. HELLO joins the session, and anything else is closed.
    /// </summary>
    private void HostAcceptLoop()
    {
        while (isRunning)
        {
            TcpClient acceptedClient = null;
            StreamReader acceptedReader = null;
            StreamWriter acceptedWriter = null;

            try
            {
                acceptedClient = listener.AcceptTcpClient();
                acceptedClient.NoDelay = true;
                // A peer that sends no handshake is dropped in time for a joining client's own 5 s wait.
                acceptedClient.ReceiveTimeout = 2000;
                NetworkStream stream = acceptedClient.GetStream();
                acceptedReader = new StreamReader(stream);
                acceptedWriter = new StreamWriter(stream) { AutoFlush = true };

                string handshake = acceptedReader.ReadLine();
                if (handshake == "MLAN_PING")
                {
                    acceptedWriter.WriteLine("MLAN_PONG");
                    acceptedWriter.Close();
                    acceptedReader.Close();
                    acceptedClient.Close();
                    continue;
                }

                if (handshake == "MLAN_JOIN_CHECK")
                {
                    acceptedWriter.WriteLine(HasFreePlayerSlot() ? "MLAN_PONG" : "MLAN_ROOM_FULL");
                    acceptedWriter.Close();
                    acceptedReader.Close();
                    acceptedClient.Close();
                    continue;
                }

                if (handshake != "MLAN_HELLO")
                {
                    Debug.LogWarning("Rejected unknown LAN connection");
                    acceptedWriter.Close();
                    acceptedReader.Close();
                    acceptedClient.Close();
                    continue;
                }

                // From here the peer is a player, so quiet periods must not trip the handshake
                // timeout.
                acceptedClient.ReceiveTimeout = 0;
                int assignedPlayerId = AllocatePlayerId();
                if (assignedPlayerId < 0)
                {
                    Debug.LogWarning("Rejected LAN connection because the room is full");
                    acceptedWriter.WriteLine("MLAN_ROOM_FULL");
                    acceptedWriter.Close();
                    acceptedReader.Close();
                    acceptedClient.Close();
                    continue;
                }

                HostClientConnection connection = new HostClientConnection
                {
                    playerId = assignedPlayerId,
                    client = acceptedClient,
                    reader = acceptedReader,
                    writer = acceptedWriter
                };

                // The assignment is written before the connection enters hostClients, so no
                // broadcast reaches the client ahead of it. ReadPlayerAssignment rejects any first
                // line that is not PA.
                acceptedWriter.WriteLine("PA|" + JsonUtility.ToJson(new PlayerAssignPacket
                {
                    playerId = assignedPlayerId,
                    maxPlayers = maxPlayers
                }));

                lock (hostClientsLock)
                {
                    hostClients.Add(connection);
                }

                isConnected = true;
                UpdateHostConnectionStatus();

                // Each client has its own reader thread, so a slow peer does not block the others
                // or the accept loop.
                connection.thread = new Thread(() => HostClientReadLoop(connection));
                connection.thread.IsBackground = true;
                connection.thread.Start();
            }
            catch (Exception e)
            {
                // When StopNetworking stops the listener, AcceptTcpClient throws, logging is
                // skipped and the loop exits on the isRunning check. While running, a failure
                // closes only that socket and accepting continues.
                if (isRunning)
                {
                    Debug.LogWarning("Host accept loop ended: " + e.Message);
                }

                try
                {
                    if (acceptedWriter != null)
                    {
                        acceptedWriter.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    if (acceptedReader != null)
                    {
                        acceptedReader.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    if (acceptedClient != null)
                    {
                        acceptedClient.Close();
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Reads one client's lines until it closes, errors or sends PL|. Other lines are queued for
    /// the host's modules, and PI| lines are also relayed to every other client except the sender.
    /// </summary>
    private void HostClientReadLoop(HostClientConnection connection)
    {
        try
        {
            while (isRunning && connection.reader != null)
            {
                string line = connection.reader.ReadLine();
                if (line == null)
                {
                    break;
                }
                if (line.Length == 0)
                {
                    continue;
                }
                // A PL| line ends this client's session. It is not queued, because the finally
                // block announces the leave using the id the host assigned.
                if (line.StartsWith("PL|"))
                {
                    break;
                }

                EnqueueIncomingLine(line);
                if (line.StartsWith("PI|"))
                {
                    BroadcastLineToHostClients(line, connection);
                }
            }
        }
        catch (Exception e)
        {
            if (isRunning)
            {
                Debug.LogWarning("Client " + connection.playerId + " read loop ended: " + e.Message);
            }
        }
        finally
        {
            // Runs on every exit path. If StopNetworking already cleared the list, removal fails
            // and no leave is announced.
            RemoveHostClient(connection, true);
        }
    }

    private void SetupStreams(TcpClient tcpClient)
    {
        NetworkStream stream = tcpClient.GetStream();
        reader = new StreamReader(stream);
        writer = new StreamWriter(stream) { AutoFlush = true };
    }

    /// <summary>
    /// Client-side receiver, where a null line means the host closed the socket.
    /// </summary>
    private void ReadLoop()
    {
        try
        {
            while (isRunning && reader != null)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    isConnected = false;
                    // If the stop was local, isRunning is already false and the status set by
                    // StopNetworking is kept.
                    connectionStatus = isRunning ? "Disconnected: the host closed the connection" : connectionStatus;
                    break;
                }
                if (line.Length == 0)
                {
                    continue;
                }

                EnqueueIncomingLine(line);
            }
        }
        catch (Exception e)
        {
            if (isRunning)
            {
                Debug.LogWarning("Read loop ended: " + e.Message);
            }
            isConnected = false;
            connectionStatus = "Disconnected: " + e.Message;
        }
    }

    /// <summary>
    /// Drops the oldest lines while the counter exceeds MaxIncomingQueue. At 513 one line is
    /// removed before the new one is added, so a stalled main thread leaves a backlog of 513 rather
    /// than an ever-growing queue.
    /// </summary>
    private void EnqueueIncomingLine(string line)
    {
        string dropped;
        while (incomingLineCount > MaxIncomingQueue && incomingLines.TryDequeue(out dropped))
        {
            Interlocked.Decrement(ref incomingLineCount);
        }

        incomingLines.Enqueue(line);
        Interlocked.Increment(ref incomingLineCount);
    }

    private void SendLine(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            return;
        }

        // The host has no single writer, so its lines go to every joined client.
        if (startAsHost)
        {
            BroadcastLineToHostClients(line, null);
            return;
        }

        writer.WriteLine(line);
    }

    /// <summary>
    /// Writes happen under hostClientsLock, which also keeps main-thread sends and relays from read
    /// threads from interleaving on one stream. Failed targets are collected and removed only after
    /// the loop, because removal changes the list being iterated.
    /// </summary>
    private void BroadcastLineToHostClients(string line, HostClientConnection exceptConnection)
    {
        List<HostClientConnection> deadClients = null;
        lock (hostClientsLock)
        {
            for (int i = 0; i < hostClients.Count; i++)
            {
                HostClientConnection target = hostClients[i];
                if (target == exceptConnection)
                {
                    continue;
                }

                try
                {
                    target.writer.WriteLine(line);
                }
                catch
                {
                    if (deadClients == null)
                    {
                        deadClients = new List<HostClientConnection>();
                    }
                    deadClients.Add(target);
                }
            }
        }

        if (deadClients == null)
        {
            return;
        }

        for (int i = 0; i < deadClients.Count; i++)
        {
            RemoveHostClient(deadClients[i], true);
        }
    }

    private int AllocatePlayerId()
    {
        lock (hostClientsLock)
        {
            // Client ids run from 1 to the clamped count minus one. With maxPlayers 4 the
            // candidates are 1, 2 and 3, and if 1 and 3 are taken the result is 2. A full room
            // gives -1.
            int maxClientPlayers = Mathf.Clamp(maxPlayers, 2, 4);
            for (int candidate = 1; candidate < maxClientPlayers; candidate++)
            {
                bool used = false;
                for (int i = 0; i < hostClients.Count; i++)
                {
                    if (hostClients[i].playerId == candidate)
                    {
                        used = true;
                        break;
                    }
                }

                if (!used)
                {
                    return candidate;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Only checks for a free slot without reserving it, so a later HELLO can still get ROOM_FULL.
    /// </summary>
    private bool HasFreePlayerSlot()
    {
        return AllocatePlayerId() >= 0;
    }

    private void ReadPlayerAssignment()
    {
        string line = reader.ReadLine();
        // A full host answers HELLO with ROOM_FULL instead of PA.
        if (line == "MLAN_ROOM_FULL")
        {
            throw new IOException("Лобби заполнено.");
        }

        if (string.IsNullOrEmpty(line) || !line.StartsWith("PA|"))
        {
            throw new IOException("Host did not assign a player id.");
        }

        PlayerAssignPacket packet = JsonUtility.FromJson<PlayerAssignPacket>(line.Substring("PA|".Length));
        // Id 0 is the host's, so only positive ids are accepted.
        if (packet == null || packet.playerId <= 0)
        {
            throw new IOException("Invalid player id from host.");
        }

        CoopLanRuntime.LocalPlayerId = packet.playerId;
        // Keeps at least two slots even if the packet's value is zero.
        maxPlayers = Mathf.Max(2, packet.maxPlayers);
    }

    /// <summary>
    /// This can be reached from the client's read thread and from a failed broadcast. Only the call
    /// that actually removes the entry announces the leave, so it is announced once.
    /// </summary>
    private void RemoveHostClient(HostClientConnection connection, bool announceLeave)
    {
        if (connection == null)
        {
            return;
        }

        bool removed;
        lock (hostClientsLock)
        {
            removed = hostClients.Remove(connection);
        }

        try
        {
            if (connection.writer != null)
            {
                connection.writer.Close();
            }
        }
        catch
        {
        }

        try
        {
            if (connection.reader != null)
            {
                connection.reader.Close();
            }
        }
        catch
        {
        }

        try
        {
            if (connection.client != null)
            {
                connection.client.Close();
            }
        }
        catch
        {
        }

        if (removed && announceLeave)
        {
            AnnouncePlayerLeave(connection.playerId);
        }

        UpdateHostConnectionStatus();
    }

    private void AnnouncePlayerLeave(int playerId)
    {
        if (playerId < 0)
        {
            return;
        }

        // Queued locally so the host's own modules see the leave, and sent to the remaining
        // clients.
        string line = "PL|" + playerId;
        EnqueueIncomingLine(line);
        BroadcastLineToHostClients(line, null);
    }

    private void UpdateHostConnectionStatus()
    {
        if (!isRunning)
        {
            return;
        }

        int connectedCount;
        lock (hostClientsLock)
        {
            connectedCount = hostClients.Count;
        }

        isConnected = connectedCount > 0;
        // Counts clients against client slots: with maxPlayers 4 and two joined, this reads "Host
        // clients: 2/3".
        connectionStatus = isConnected
            ? "Host clients: " + connectedCount + "/" + Mathf.Max(1, maxPlayers - 1)
            : "Host waiting on port " + port;
    }

    private void CloseClientStreams()
    {
        // The PL| line matches what HostClientReadLoop treats as the end of a client's session.
        if (!startAsHost && writer != null && CoopLanRuntime.LocalPlayerId >= 0)
        {
            try
            {
                writer.WriteLine("PL|" + CoopLanRuntime.LocalPlayerId);
            }
            catch
            {
            }
        }

        try
        {
            if (writer != null)
            {
                writer.Close();
            }
        }
        catch
        {
        }

        try
        {
            if (reader != null)
            {
                reader.Close();
            }
        }
        catch
        {
        }

        try
        {
            if (client != null)
            {
                client.Close();
            }
        }
        catch
        {
        }

        writer = null;
        reader = null;
        client = null;
    }

    private void CloseHostClients()
    {
        List<HostClientConnection> clientsToClose;
        lock (hostClientsLock)
        {
            // The list is copied and cleared under the lock, then the sockets are closed outside
            // it. Closing makes each read thread's ReadLine fail so that thread ends.
            clientsToClose = new List<HostClientConnection>(hostClients);
            hostClients.Clear();
        }

        for (int i = 0; i < clientsToClose.Count; i++)
        {
            try
            {
                if (clientsToClose[i].writer != null)
                {
                    clientsToClose[i].writer.Close();
                }
            }
            catch
            {
            }

            try
            {
                if (clientsToClose[i].reader != null)
                {
                    clientsToClose[i].reader.Close();
                }
            }
            catch
            {
            }

            try
            {
                if (clientsToClose[i].client != null)
                {
                    clientsToClose[i].client.Close();
                }
            }
            catch
            {
            }
        }
    }

    public void StopNetworking()
    {
        // isRunning is cleared first, so background loops stop and skip logging the errors that
        // closing their sockets causes.
        isRunning = false;
        isConnected = false;
        connectionStatus = "Stopped";
        CoopLanRuntime.LocalPlayerId = startAsHost ? 0 : -1;
        CloseClientStreams();
        CloseHostClients();

        try
        {
            if (listener != null)
            {
                // Stopping the listener unblocks AcceptTcpClient in the accept thread.
                listener.Stop();
            }
        }
        catch
        {
        }
        listener = null;

        string line;
        // Lines from the old session are discarded so a restart does not apply them, with the
        // counter decremented for each.
        while (incomingLines.TryDequeue(out line))
        {
            Interlocked.Decrement(ref incomingLineCount);
        }

        while (outgoingLines.TryDequeue(out line))
        {
        }

        if (networkThread != null && networkThread.IsAlive)
        {
            try
            {
                // Waits at most 100 ms so shutdown cannot stall the main thread for long.
                networkThread.Join(100);
            }
            catch
            {
            }
        }
        networkThread = null;

        if (buyerSync != null)
        {
            buyerSync.OnDisconnected();
        }

        if (playerSync != null)
        {
            playerSync.SetConnectionState(false, connectionStatus);
            playerSync.ClearRemotePlayers();
        }
    }

    private void OnDestroy()
    {
        // After stopping, the runtime flags are reset and the send hook removed, so other code no
        // longer routes messages here.
        StopNetworking();
        CoopLanRuntime.IsActive = false;
        CoopLanRuntime.IsHost = false;
        CoopLanRuntime.IsClient = false;
        CoopLanRuntime.LocalPlayerId = -1;
        CoopLanRuntime.SendClientMessage = null;
    }

    /// <summary>
    /// Only enqueues the message, and the actual send happens in FixedUpdate on both host and
    /// client.
    /// </summary>
    private void QueueOutgoingMessage(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        outgoingLines.Enqueue(message);
    }
}
