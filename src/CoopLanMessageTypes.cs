/// <summary>
/// Holds the text prefixes that mark each kind of message. Each ends in a vertical bar that appears
/// nowhere else in it, so no prefix can be the start of another: "RS|" and "RSQ|" differ at their
/// third character. Several areas have both a snapshot and a command prefix.
/// </summary>
public static class CoopLanMessageTypes
{
    public const string PlayerInputPrefix = "PI|";
    public const string PlayerAssignPrefix = "PA|";
    public const string PlayerLeavePrefix = "PL|";
    public const string BuyerSnapshotPrefix = "BS|";
    public const string ConveyorSnapshotPrefix = "CS|";
    public const string RackSnapshotPrefix = "RS|";
    public const string RackCommandPrefix = "RC|";
    public const string RackSnapshotRequestPrefix = "RSQ|";
    public const string ConveyorCommandPrefix = "CC|";
    public const string WorldStatePrefix = "WS|";
    public const string OrderSnapshotPrefix = "OS|";
    public const string OrderCommandPrefix = "OC|";
    public const string BoxSnapshotPrefix = "BXS|";
    public const string BoxCommandPrefix = "BXC|";
    public const string DirtSnapshotPrefix = "DS|";
    public const string DirtCommandPrefix = "DC|";
    public const string DayTaxSnapshotPrefix = "DTS|";
    public const string DayTaxCommandPrefix = "DTC|";
}
