/*
 * Static mode flags, the local player id (-1 until set) and the client's send callback, shared
 * across the sync and job code.
 */
using System;

public static class CoopLanRuntime
{
    public static bool IsActive { get; set; }
    public static bool IsHost { get; set; }
    public static bool IsClient { get; set; }
    public static int LocalPlayerId { get; set; } = -1;
    public static Action<string> SendClientMessage { get; set; }
}
