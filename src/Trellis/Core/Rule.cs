namespace Trellis.Core;

/// <summary>
/// Something to do to a window when it appears. The same <see cref="Target"/> the workspaces use,
/// so a rule and a workspace can never disagree about what a place means.
/// </summary>
public sealed class Rule
{
    public long Id { get; set; }
    /// <summary>
    /// New rules start enabled.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Exact executable name, or blank for any.</summary>
    public string Exe { get; set; } = "";

    /// <summary>
    /// Empty matches everything. Otherwise the window title.
    /// </summary>
    public string Title { get; set; } = "";

    /// <summary>
    /// A new rule's Target is empty, which means "exact position": the window keeps where it
    /// arrived.
    /// </summary>
    public Target Target { get; set; } = new();
}
