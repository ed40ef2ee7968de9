/// <summary>
/// Holds the menu's choice of single player, host or client in static properties for later code to
/// read; each setter marks a selection as made, the host and single-player modes keep the loopback
/// address, and Clear restores every default.
/// </summary>
public static class CoopLanConnectionSettings
{
    public static bool HasMenuSelection { get; private set; }
    public static bool StartAsHost { get; private set; } = true;
    public static bool MultiplayerEnabled { get; private set; }
    public static string HostAddress { get; private set; } = "127.0.0.1";
    public static int Port { get; private set; } = 7777;

    public static void SetSinglePlayer()
    {
        HasMenuSelection = true;
        MultiplayerEnabled = false;
        StartAsHost = true;
        HostAddress = "127.0.0.1";
    }

    public static void SetHost(int port)
    {
        HasMenuSelection = true;
        MultiplayerEnabled = true;
        StartAsHost = true;
        HostAddress = "127.0.0.1";
        Port = port;
    }

    public static void SetClient(string hostAddress, int port)
    {
        HasMenuSelection = true;
        MultiplayerEnabled = true;
        StartAsHost = false;
        // Blank or whitespace-only input falls back to loopback, and any other input has its
        // surrounding spaces removed.
        HostAddress = string.IsNullOrWhiteSpace(hostAddress) ? "127.0.0.1" : hostAddress.Trim();
        Port = port;
    }

    public static void Clear()
    {
        HasMenuSelection = false;
        MultiplayerEnabled = false;
        StartAsHost = true;
        HostAddress = "127.0.0.1";
        Port = 7777;
    }
}
