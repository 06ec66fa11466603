namespace Trellis.Core;

/// <summary>
/// User settings. Defaults are what a fresh install gets. <see cref="Hotkeys"/> holds only the
/// shortcuts that have been changed from these.
/// </summary>
public sealed class Settings
{
    public string Theme { get; set; } = "system";

    /// <summary>Alt, Ctrl or Shift: what you hold down while dragging to make the window span zones.</summary>
    public string DragModifier { get; set; } = "Alt";

    /// <summary>
    /// Used with DragModifier for spanning. Its unit is not set here.
    /// </summary>
    public int SpanDistance { get; set; } = 30;

    public bool PositionMemory { get; set; } = true;
    public bool RulesOn { get; set; } = true;

    /// <summary>When resizing a window across zones, move its neighbours' edges too.</summary>
    public bool LinkedResize { get; set; } = true;

    public bool ShowMessages { get; set; } = true;

    /// <summary>
    /// Seconds to wait for a launched application to put a window on screen.
    /// </summary>
    public int LaunchTimeout { get; set; } = 60;

    /// <summary>User defined size presets, e.g. "800x600".</summary>
    public List<string> Presets { get; set; } = new();

    /// <summary>
    /// Applications Trellis must leave alone.
    /// </summary>
    public List<string> Exclusions { get; set; } = new();

    /// <summary>Action name to hotkey string. Missing means the default.</summary>
    public Dictionary<string, string> Hotkeys { get; set; } = new();

    /// <summary>
    /// Off by default. The Windows key's arrow and number combinations belong to the shell.
    /// Tick this for the old bindings.
    /// </summary>
    public bool WinArrows { get; set; }

    /// <summary>The pause setting.</summary>
    public bool Paused { get; set; }

    /// <summary>Which of the suggested sizes Win+Alt+S goes to next.</summary>
    public int PresetNext { get; set; }

    /// <summary>
    /// A stored override wins. Otherwise the table default is used, and an empty default means the
    /// action has no hotkey.
    /// </summary>
    public string HotkeyFor(Act a) => Hotkeys.TryGetValue(a.ToString(), out var v) ? v : Actions.Default(a);
}

/// <summary>
/// Everything the app can do, each with a name, a default hotkey and a group for the settings page.
/// </summary>
public static class Actions
{
    /// <summary>
    /// Label and group feed the settings page. Changing a Default alters the shortcut for every
    /// user who has not overridden it, because only changed shortcuts are stored.
    /// </summary>
    public static readonly (Act Act, string Label, string Default, string Group)[] All =
    {
        (Act.NextZone,        "Move to the next zone",                     "Win+Alt+Right", "Zones"),
        (Act.PrevZone,        "Move to the previous zone",                 "Win+Alt+Left",  "Zones"),
        (Act.Zone1,           "Move to zone 1",                            "Ctrl+Win+Alt+1", "Zones"),
        (Act.Zone2,           "Move to zone 2",                            "Ctrl+Win+Alt+2", "Zones"),
        (Act.Zone3,           "Move to zone 3",                            "Ctrl+Win+Alt+3", "Zones"),
        (Act.Zone4,           "Move to zone 4",                            "Ctrl+Win+Alt+4", "Zones"),
        (Act.Zone5,           "Move to zone 5",                            "Ctrl+Win+Alt+5", "Zones"),
        (Act.Zone6,           "Move to zone 6",                            "Ctrl+Win+Alt+6", "Zones"),
        (Act.Zone7,           "Move to zone 7",                            "Ctrl+Win+Alt+7", "Zones"),
        (Act.Zone8,           "Move to zone 8",                            "Ctrl+Win+Alt+8", "Zones"),
        (Act.Zone9,           "Move to zone 9",                            "Ctrl+Win+Alt+9", "Zones"),
        (Act.NextMonitor,     "Move to the next monitor, keeping its zone","Win+Alt+PageDown", "Zones"),
        (Act.GrowLeft,        "Grow across the zone to the left",          "Shift+Win+Alt+Left",  "Zones"),
        (Act.GrowRight,       "Grow across the zone to the right",         "Shift+Win+Alt+Right", "Zones"),
        (Act.GrowUp,          "Grow across the zone above",                "Shift+Win+Alt+Up",    "Zones"),
        (Act.GrowDown,        "Grow across the zone below",                "Shift+Win+Alt+Down",  "Zones"),
        (Act.FillZone,        "Maximise within its zone",                  "Win+Alt+Up",    "Window"),
        (Act.Centre,          "Centre the window",                         "Win+Alt+C",     "Window"),
        (Act.NextSize,        "Make it an exact size (next preset)",       "Win+Alt+S",     "Window"),
        (Act.AlwaysOnTop,     "Toggle always on top",                      "Win+Alt+A",     "Window"),
        (Act.PutBack,         "Put it back where it was before snapping",  "Win+Alt+Back",  "Window"),
        (Act.NextLayout,      "Next zone layout on this monitor",          "Win+Alt+L",     "Layouts and workspaces"),
        (Act.Layout1,         "Zone layout 1 on this monitor",             "",              "Layouts and workspaces"),
        (Act.Layout2,         "Zone layout 2 on this monitor",             "",              "Layouts and workspaces"),
        (Act.Layout3,         "Zone layout 3 on this monitor",             "",              "Layouts and workspaces"),
        (Act.Layout4,         "Zone layout 4 on this monitor",             "",              "Layouts and workspaces"),
        (Act.WorkspacePicker, "Open the workspace picker",                 "Win+Alt+O",     "Layouts and workspaces"),
        (Act.SaveWorkspace,   "Save the current arrangement as a workspace","",              "Layouts and workspaces"),
        (Act.Pause,           "Pause or resume Trellis",                   "Win+Alt+X",     "Trellis"),
        (Act.OpenEditor,      "Open the zone editor",                      "",              "Trellis"),
    };

    /// <summary>
    /// First throws if an Act has no row in All, so every Act value needs an entry.
    /// </summary>
    public static string Default(Act a) => All.First(x => x.Act == a).Default;
    public static string Label(Act a) => All.First(x => x.Act == a).Label;
}
