namespace Trellis.Core;

/// <summary>
/// A configuration of displays, named by what they are rather than by their handles, so the same
/// work setup can come back under the same identity after a reboot.
/// </summary>
public sealed class DisplayProfile
{
    /// <summary>
    /// Matches Monitors.ProfileKey, so saved arrangements are looked up by it.
    /// </summary>
    public string Key { get; set; } = "";
    public string Name { get; set; } = "";
    public string Summary { get; set; } = "";
    /// <summary>
    /// A number supplied by the caller. Nothing here sets it.
    /// </summary>
    public long LastSeen { get; set; }
}
