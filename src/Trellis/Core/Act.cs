namespace Trellis.Core;

/// <summary>
/// Zone1 to Zone9 and Layout1 to Layout4 are fixed slots counted from one.
/// </summary>
public enum Act
{
    NextZone, PrevZone,
    Zone1, Zone2, Zone3, Zone4, Zone5, Zone6, Zone7, Zone8, Zone9,
    NextMonitor,
    GrowLeft, GrowRight, GrowUp, GrowDown,
    Centre, NextSize, FillZone, AlwaysOnTop,
    PutBack, NextLayout, Layout1, Layout2, Layout3, Layout4,
    // Read a recorded window arrangement back: a picker over the saved names.
    WorkspacePicker,
    // Record the screen's current arrangement under a name the user picks.
    SaveWorkspace,
    // Stop trellis acting on anything until resumed.
    Pause,
    // Open the zone editor.
    OpenEditor,
}
