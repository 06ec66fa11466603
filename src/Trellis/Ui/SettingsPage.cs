/*
 * Builds the Trellis settings screen and the start-up helpers behind it. Each checkbox commits its
 * change the moment it is clicked. The four text fields are only written by Save, which validates
 * them first and then calls Shown to reload the page. Shown rebuilds every control from E.Cfg, the
 * Run key and the stored state. Start with Windows uses the per-user Run registry value, and start
 * as administrator uses an elevated scheduled task; switching one on turns the other off.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// Settings for dragging into zones, position memory, workspaces, exact sizes, apps left alone,
/// administrator mode, appearance, start-up, and export and import of layouts.
/// </summary>
public sealed class SettingsPage : PageBase
{
    /// <summary>
    /// The pill index maps straight into this array and the chosen name is what gets stored. A
    /// stored value not in the list gives IndexOf -1, which Math.Max turns into 0, so "Shift" is
    /// shown as selected.
    /// </summary>
    private static readonly string[] Modifiers = ["Shift", "Ctrl", "Alt", "Win", "Always"];
    /// <summary>
    /// The order must match the pill labels built in Shown: index 0 "Match Windows" stores
    /// "system", 1 stores "light" and 2 stores "dark".
    /// </summary>
    private static readonly string[] Themes = ["system", "light", "dark"];
    /// <summary>
    /// Opened under HKCU only, so the start-up entry applies to the current user alone.
    /// </summary>
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    /// <summary>
    /// Create and delete both look the task up by this name, so the two must agree; a task made
    /// under another name would not be removed here.
    /// </summary>
    private const string TaskName = "Trellis at sign-in";

    /// <summary>
    /// Empty hosts whose pill rows are thrown away and rebuilt on every Shown, so they always
    /// reflect the current configuration.
    /// </summary>
    private readonly StackPanel _modifier = new(), _theme = new();
    /// <summary>
    /// Edits in these boxes stay uncommitted until Save parses and accepts them.
    /// </summary>
    private readonly TextBox _span, _timeout, _presets, _exclusions;
    private readonly CheckBox _linked, _memory, _messages, _autostart, _adminLogin;
    /// <summary>
    /// _saved reports the result of Save, _dataNote the result of export and import, and
    /// _adminState the current elevation.
    /// </summary>
    private readonly TextBlock _saved, _adminState, _dataNote;

    public override string Title => "Settings";

    /// <summary>
    /// Reads App.Engine on every access rather than keeping a copy.
    /// </summary>
    private static Engine E => App.Engine;

    public SettingsPage()
    {
        _span = Ux.Field("", 50);
        _timeout = Ux.Field("", 50);
        _presets = Ux.Field("", 420);
        // AcceptsReturn lets Enter start a new line, since the list holds one program name per
        // line.
        _exclusions = new TextBox
        {
            HorizontalAlignment = HorizontalAlignment.Left, Width = 420, Height = 110,
            AcceptsReturn = true, TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalContentAlignment = VerticalAlignment.Top,
        };
        _linked = Kit.Check("Resizing the shared edge between two snapped windows resizes both");
        _memory = Kit.Check("Remember where every window is, and put windows back when the same displays return");
        _messages = Kit.Check("Show a short message on screen when Trellis does something out of sight");
        _autostart = Kit.Check("Start Trellis when I sign in to Windows");
        _adminLogin = Kit.Check("Start Trellis as administrator when I sign in");
        _saved = Kit.T("", 12.5, Kit.Good);
        _adminState = Kit.T("", 13, null, true);
        _dataNote = Kit.T("", 12.5, Kit.Dim);

        // Checkbox clicks write straight away; IsChecked is a nullable bool, so "== true" counts
        // null as off.
        _linked.Click += (_, _) => E.Db.Change(c => c.LinkedResize = _linked.IsChecked == true);
        // Only position memory also calls E.Apply once the change is recorded.
        _memory.Click += (_, _) => { E.Db.Change(c => c.PositionMemory = _memory.IsChecked == true); E.Apply(); };
        _messages.Click += (_, _) => E.Db.Change(c => c.ShowMessages = _messages.IsChecked == true);
        // These two go through the registry and task methods below, not through the stored
        // configuration.
        _autostart.Click += (_, _) => SetAutostart(_autostart.IsChecked == true);
        _adminLogin.Click += (_, _) => SetAdminLogin(_adminLogin.IsChecked == true);

        Content = Kit.Stack(14,
            Kit.Titled("Dragging windows into zones", Kit.Stack(10,
                Kit.Across(10, Kit.T("Show the zones while dragging a window with"), _modifier),
                Ux.Note("Hold the key while dragging and the zones appear; drop the window on one to fill it. "
                        + "\"Always\" shows them on every drag with no key held."),
                Kit.Across(8, Kit.T("Span two zones when the mouse is within"), _span,
                    Kit.T("pixels of the border between them")),
                _linked)),
            Kit.Titled("Position memory", Kit.Stack(8,
                _memory,
                Ux.Note("When a monitor is unplugged, the PC sleeps or Remote Desktop changes the resolution, "
                        + "Windows shuffles windows around. Trellis keeps where each window was for each "
                        + "combination of displays and puts them back when that combination returns. Positions "
                        + "are kept only while Trellis is running; nothing about your windows is saved to disk."))),
            Kit.Titled("Workspaces", Kit.Stack(8,
                Kit.Across(8, Kit.T("Wait up to"), _timeout,
                    Kit.T("seconds for an app that is being started to show its window")))),
            Kit.Titled("Exact sizes", Kit.Stack(8,
                _presets,
                Ux.Note("Sizes for the \"make it an exact size\" shortcut, separated by commas, as "
                        + "width x height in real pixels of the window's visible area. The shortcut steps "
                        + "through them. Useful before recording the screen."))),
            Kit.Titled("Apps Trellis never touches", Kit.Stack(8,
                _exclusions,
                Kit.Across(8, Ux.Ghost("Add the app of an open window\u2026", () =>
                {
                    // The picked app is only put in the text box; nothing is stored until Save.
                    // Windows with an empty ExeName are ignored. With an empty box, the joined
                    // text "\r\ngame.exe" trims down to "game.exe", so no blank first line is
                    // left.
                    var w = Ux.PickWindow(new Settings(), "Never touch this app");
                    if (w is not null && w.ExeName != "")
                        _exclusions.Text = (_exclusions.Text.TrimEnd() + Environment.NewLine + w.ExeName).Trim();
                })),
                Ux.Note("One program name per line, such as game.exe. Trellis never moves, resizes, "
                        + "minimises or records their windows. Full-screen games and videos, the taskbar, "
                        + "system dialogs, pop-ups and tool windows are always left alone without being listed."))),
            Kit.Across(12, Ux.Main("Save settings", Save), _saved),
            Kit.Titled("Apps that run as administrator", Kit.Stack(10,
                _adminState,
                Kit.T("Windows does not allow a normal program to move the windows of an app that runs as "
                      + "administrator (an elevated command prompt, Task Manager, some installers and "
                      + "system tools). Trellis cannot snap those windows, its shortcuts do not reach it "
                      + "while one of them is active, and it says so when you try. This is a Windows "
                      + "security rule, not a fault. If you need those windows managed too, Trellis itself "
                      + "has to run as administrator.", 12.5, Kit.Dim),
                Kit.Across(8, Ux.Ghost("Restart Trellis as administrator", App.RestartElevated)),
                _adminLogin,
                Ux.Note("Both ask for Windows' own permission prompt. Be aware that while Trellis runs as "
                        + "administrator, the apps a workspace starts also run as administrator."))),
            Kit.Titled("Appearance and start-up", Kit.Stack(10,
                Kit.Across(10, Kit.T("Theme"), _theme),
                _messages, _autostart)),
            Kit.Titled("Your layouts and workspaces", Kit.Stack(10,
                Kit.Across(8, Ux.Ghost("Export to a file\u2026", () => Export(_dataNote)),
                    Ux.Ghost("Import from a file\u2026", Import)),
                _dataNote,
                Ux.Note("The export holds every zone layout, workspace, rule, display profile and setting in "
                        + "one readable file. Importing replaces what is here with what is in the file."))),
            Kit.Titled("About", Kit.Stack(4,
                Kit.T("Trellis " + Licensing.Version, 13),
                Ux.Note("Trellis makes no network connections except to the Mintmark store for the licence "
                        + "and for updates."))));
    }

    /// <summary>
    /// Runs when the page appears and again after Save and SetAdminLogin, so those methods can rely
    /// on it to redraw every control.
    /// </summary>
    public override void Shown()
    {
        var c = E.Cfg;
        _modifier.Children.Clear();
        // For example, DragModifier "Win" selects index 3, and clicking "Alt" stores Modifiers[2].
        _modifier.Children.Add(Kit.Pills(
            Modifiers.Select((m, i) => (m, i)).ToArray(), Math.Max(0, Array.IndexOf(Modifiers, c.DragModifier)),
            i => E.Db.Change(x => x.DragModifier = Modifiers[i])));
        _theme.Children.Clear();
        // A theme click both stores the choice and applies it at once.
        _theme.Children.Add(Kit.Pills(
            [("Match Windows", 0), ("Light", 1), ("Dark", 2)],
            Math.Max(0, Array.IndexOf(Themes, c.Theme)),
            i => { E.Db.Change(x => x.Theme = Themes[i]); Kit.ApplyTheme(Themes[i]); }));
        // A box that has keyboard focus is skipped, so a refresh does not overwrite text the user
        // is still typing.
        if (!_span.IsKeyboardFocusWithin) _span.Text = c.SpanDistance.ToString();
        if (!_timeout.IsKeyboardFocusWithin) _timeout.Text = c.LaunchTimeout.ToString();
        if (!_presets.IsKeyboardFocusWithin) _presets.Text = string.Join(", ", c.Presets);
        if (!_exclusions.IsKeyboardFocusWithin) _exclusions.Text = string.Join(Environment.NewLine, c.Exclusions);
        _linked.IsChecked = c.LinkedResize;
        _memory.IsChecked = c.PositionMemory;
        _messages.IsChecked = c.ShowMessages;
        // The state comes from the registry, not from the configuration, so an entry removed
        // outside Trellis shows as off.
        _autostart.IsChecked = AutostartOn();
        // Disabled under an overridden data folder, which matches the early return in
        // SetAutostart.
        _autostart.IsEnabled = !Paths.Overridden;
        _adminLogin.IsChecked = AdminLoginOn();
        _adminState.Text = Native.SelfElevated
            ? "Trellis is running as administrator now, so it can move every window."
            : "Trellis is running normally: it cannot move the windows of apps that run as administrator.";
        _adminState.Foreground = Native.SelfElevated ? Kit.Good : Kit.Fg;
    }

    private void Save()
    {
        // Shows a failure in the bad colour; success later resets it to the good colour.
        static void Warn(TextBlock note, string text) { note.Foreground = Kit.Bad; note.Text = text; }

        // Checks run in order and the first failure returns before anything is written. " 30 "
        // passes after trimming, while "250" or "-1" is refused.
        if (!int.TryParse(_span.Text.Trim(), out int span) || span is < 0 or > 200)
        { Warn(_saved, "The span distance is whole pixels from 0 to 200."); return; }
        if (!int.TryParse(_timeout.Text.Trim(), out int timeout) || timeout is < 5 or > 300)
        { Warn(_saved, "The wait is whole seconds from 5 to 300."); return; }

        // Sizes may be separated by commas, semicolons or new lines. Trimmed empty pieces are
        // dropped, so an empty box saves an empty list.
        var presets = _presets.Text.Split([',', ';', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        // ParseSize giving a width of 0 marks a piece as invalid, and only the first bad piece is
        // named.
        var bad = presets.FirstOrDefault(p => Engine.ParseSize(p).Item1 == 0);
        if (bad is not null) { Warn(_saved, $"\"{bad}\" is not a size. Write sizes as 1280x720."); return; }

        // Path.GetFileName strips any folder, so a pasted full path to game.exe becomes
        // "game.exe". Repeats that differ only in letter case are removed.
        var exclusions = _exclusions.Text
            .Split(['\n', '\r', ',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(Path.GetFileName).Where(x => !string.IsNullOrEmpty(x)).Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // All four values are written in a single Change call, so either all of them are saved or
        // Save returned before this point.
        E.Db.Change(c =>
        {
            c.SpanDistance = span; c.LaunchTimeout = timeout;
            // Every size is rewritten from what ParseSize returns, so it is stored in the one form
            // widthxheight.
            c.Presets = presets.Select(p => { var (w, h) = Engine.ParseSize(p); return $"{w}x{h}"; }).ToList();
            c.Exclusions = exclusions;
        });
        _saved.Foreground = Kit.Good;
        _saved.Text = "Saved.";
        // Reloading shows the stored, rewritten values in the fields that are not focused.
        Shown();
    }

    /// <summary>
    /// Static and given the note to report into, so it can be called without this page.
    /// </summary>
    public static void Export(TextBlock note)
    {
        // The suggested name carries today's date in the form yyyy-MM-dd.
        var dialog = new SaveFileDialog
        {
            FileName = $"trellis-layouts-{DateTime.Now:yyyy-MM-dd}.json",
            Filter = "Trellis export (*.json)|*.json", DefaultExt = ".json",
        };
        // Cancelling the dialog leaves the note unchanged.
        if (dialog.ShowDialog() != true) return;
        try
        {
            // The counts are read after the write succeeds; any failure goes to the note instead
            // of being thrown.
            File.WriteAllText(dialog.FileName, E.Db.Export());
            note.Foreground = Kit.Good;
            note.Text = $"Saved {E.Db.Layouts().Count} layouts, {E.Db.Workspaces().Count} workspaces and " +
                        $"{E.Db.Rules().Count} rules to {dialog.FileName}.";
        }
        catch (Exception ex) { note.Foreground = Kit.Bad; note.Text = "Could not save: " + ex.Message; }
    }

    private void Import()
    {
        // Without Licensing.Full the button does nothing and shows no message.
        if (!Licensing.Full) return;
        var dialog = new OpenFileDialog { Filter = "Trellis export (*.json)|*.json" };
        if (dialog.ShowDialog() != true) return;
        // The confirmation comes after the file is chosen and before anything is read or replaced.
        if (!Ux.Confirm("Trellis", "Importing replaces every layout, workspace and rule here with those in the file. Continue?",
                "Import")) return;
        try
        {
            // Once the import succeeds, LayoutsChanged and then Apply run. The counts come from
            // the object Import returns.
            var b = E.Db.Import(File.ReadAllText(dialog.FileName));
            E.LayoutsChanged();
            E.Apply();
            _dataNote.Foreground = Kit.Good;
            _dataNote.Text = $"Imported {b.Layouts.Count} layouts, {b.Workspaces.Count} workspaces and {b.Rules.Count} rules.";
        }
        catch (Exception ex) { _dataNote.Foreground = Kit.Bad; _dataNote.Text = "Could not import: " + ex.Message; }
    }

    // Start with Windows, per user, via the Run key. Turned off when the data folder is overridden, so a
    // second copy elsewhere does not take the start-up place of the installed copy.

    public static bool AutostartOn()
    {
        // Opens read-only. A missing key or a missing value both count as off, and the stored path
        // itself is not checked.
        using var key = Registry.CurrentUser.OpenSubKey(RunKey);
        return key?.GetValue("Trellis") is not null;
    }

    public static void SetAutostart(bool on)
    {
        // An overridden data folder makes this a no-op.
        if (Paths.Overridden) return;
        try
        {
            // CreateSubKey opens the key for writing and creates it if it is absent.
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            // The path is quoted so spaces in it survive, and --tray is passed along. Turning off
            // with no value present does not throw, because DeleteValue is given false.
            if (on) key.SetValue("Trellis", $"\"{Environment.ProcessPath}\" --tray");
            else key.DeleteValue("Trellis", false);
        }
        catch (Exception ex) { Log.Write("Autostart: " + ex.Message); }
    }

    // Turns autostart on once, the first time; after that the user's own choice stands.

    public static void AutostartFirstRun()
    {
        // The flag is stored before SetAutostart runs, so a failed registry write is logged and
        // not tried again on later runs.
        if (Paths.Overridden || E.Db.GetState("autostart_set") is not null) return;
        E.Db.SetState("autostart_set", "1");
        SetAutostart(true);
    }

    private static bool AdminLoginOn() => E.Db.GetState("admin_login") == "1";

    /// <summary>
    /// Starting as administrator at sign-in goes through a scheduled task with the highest run level,
    /// which takes Windows' permission prompt to create or delete; the Run key entry is switched the other way.
    /// </summary>
    private void SetAdminLogin(bool on)
    {
        // The click has already ticked the box, so it is unticked again when nothing can be done.
        if (Paths.Overridden) { _adminLogin.IsChecked = false; return; }
        var who = Environment.UserDomainName + @"\" + Environment.UserName;
        // /F replaces an existing task without asking. ONLOGON with /RL HIGHEST runs the program
        // elevated at sign-in, and /IT limits it to an interactive session. The escaped quotes
        // keep the program path quoted inside /TR.
        var args = on
            ? $"/Create /F /TN \"{TaskName}\" /SC ONLOGON /RL HIGHEST /IT /RU \"{who}\" " +
              $"/TR \"\\\"{Environment.ProcessPath}\\\" --tray\""
            : $"/Delete /F /TN \"{TaskName}\"";
        try
        {
            // The runas verb needs UseShellExecute and brings up the elevation prompt that
            // creating or deleting a highest-level task requires. Declining it makes Process.Start
            // throw, which the catch logs.
            var start = new System.Diagnostics.ProcessStartInfo("schtasks.exe", args)
            {
                UseShellExecute = true, Verb = "runas", WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
            };
            using var process = System.Diagnostics.Process.Start(start);
            // The wait is up to 15 seconds. If schtasks is still running, reading ExitCode throws,
            // and that is logged the same way as a failure.
            process?.WaitForExit(15_000);
            if (process is null || process.ExitCode != 0) throw new InvalidOperationException("Windows did not make the change.");
            // The stored flag and the Run entry change only after schtasks reports success, and
            // the Run entry is set the opposite way to the task.
            E.Db.SetState("admin_login", on ? "1" : "0");
            SetAutostart(!on);
            Log.Write(on ? "Set to start as administrator at sign-in." : "No longer starts as administrator at sign-in.");
        }
        catch (Exception ex) { Log.Write("Administrator at sign-in: " + ex.Message); }
        // Runs after success and after failure alike, so on failure the checkbox goes back to the
        // stored state.
        Shown();
    }
}
