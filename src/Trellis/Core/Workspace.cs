namespace Trellis.Core;

/// <summary>
/// A named set of apps and where each one goes.
/// </summary>
public sealed class Workspace
{
    public long Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>
    /// Optional global hotkey that picks this workspace, written the way it is written in the
    /// configuration file: <c>Win+Alt+1</c>, <c>Ctrl+Alt+/</c>. Blank means no hotkey.
    /// </summary>
    public string Hotkey { get; set; } = "";

    /// <summary>Minimise whatever is open that is not in this workspace, so the picture is a clean slate.</summary>
    public bool MinimiseOthers { get; set; }

    /// <summary>
    /// Each item's Exe with Title tells apart several windows of the same program.
    /// </summary>
    public List<WorkspaceItem> Items { get; set; } = new();

    /// <summary>Zone layout id per monitor key.</summary>
    public Dictionary<string, long> Layouts { get; set; } = new();

    /// <summary>Marks a workspace as a starting point.</summary>
    public bool Template { get; set; }

    /// <summary>
    /// A JSON round trip gives a deep copy of items, targets and layouts. Anything the serializer
    /// skips is lost from the copy.
    /// </summary>
    public Workspace Clone() => System.Text.Json.JsonSerializer.Deserialize<Workspace>(
        System.Text.Json.JsonSerializer.Serialize(this))!;
}

/// <summary>
/// One application: the executable, its arguments, and where its window goes.
/// </summary>
public sealed class WorkspaceItem
{
    public string Exe { get; set; } = "";
    public string Name { get; set; } = "";
    public string Args { get; set; } = "";
    public bool ArgsGuessed { get; set; }

    /// <summary>Distinguishes several instances of the same exe.</summary>
    public string Title { get; set; } = "";

    public Target Target { get; set; } = new();

    public string? AppId { get; set; }

    /// <summary>
    /// Only the file part of Exe, e.g. "C:\Tools\app.exe" gives "app.exe".
    /// </summary>
    public string ExeName => Path.GetFileName(Exe);

    /// <summary>
    /// Target is cloned so the copy's placement can change independently.
    /// </summary>
    public WorkspaceItem Clone() => new()
    {
        Exe = Exe,
        Name = Name,
        Args = Args,
        ArgsGuessed = ArgsGuessed,
        Title = Title,
        AppId = AppId,
        Target = Target.Clone()
    };
}
