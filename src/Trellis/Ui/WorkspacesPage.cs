/*
 * Lists saved workspaces as summary cards and can swap one card for an inline editor. The editor
 * works on a clone held in _edit, so nothing reaches the database until its Save. Shown rebuilds
 * the list unless the same clone is already on screen. Inside Editor, Refill rebuilds the rows of
 * apps. KeepTyping copies typed arguments and zones back into the clone, and it must succeed
 * before any reorder, removal, addition or save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// Workspaces: capture what is open, restore it, edit it by hand, share it.
/// </summary>
public sealed class WorkspacesPage : PageBase
{
    public override string Title => "Workspaces";

    static Engine E => App.Engine;

    readonly TextBox _newName = Ux.Field("", 240);
    readonly TextBlock _note = Kit.T("", 12.5, Kit.Dim, wrap: true);
    readonly StackPanel _list = new();
    Workspace? _edit;
    /// <summary>
    /// Holds the clone the last rebuild displayed; Shown compares it with _edit by reference.
    /// </summary>
    Workspace? _editShown;

    public WorkspacesPage()
    {
        _newName.KeyDown += (_, e) => { if (e.Key == Key.Enter) SaveCurrent(); };
        // Hidden until Say has text to show.
        _note.Visibility = Visibility.Collapsed;

        Content = Kit.Stack(14,
            Kit.Titled("Save the current arrangement", Kit.Stack(10,
                Kit.Across(10, Kit.T("Name", 12.5, Kit.Dim), _newName,
                    Ux.Main("Save workspace", SaveCurrent)),
                _note,
                Ux.Note(
                    "A workspace records which apps are open, which display and zone (or exact position) each window is in, and " +
                    "each display's zone layout. Where an app was started with a file or folder, that is kept too. It is a best " +
                    "guess read from the app's command line, marked \"guessed\" below, and can be edited. Minimised windows, " +
                    "full-screen windows and anything on the exclusion list are left out."))),
            _list);
    }

    void SaveCurrent()
    {
        var name = _newName.Text.Trim();
        if (name == "") { Say("Give the workspace a name first.", true); return; }
        // Capturing is refused while the engine is not running.
        if (!E.Running) { Say("Trellis is paused.", true); return; }
        var ws = E.Capture(name);
        _newName.Clear();
        E.HotkeysChanged();
        // The count picks the plural: 1 window gives "1 window", 3 give "3 windows".
        Say($"Saved \"{ws.Name}\" with {ws.Items.Count} window{(ws.Items.Count == 1 ? "" : "s")}.");
    }

    void Say(string text, bool problem = false)
    {
        _note.Text = text;
        _note.Foreground = problem ? Kit.Bad : Kit.Good;
        _note.Visibility = text == "" ? Visibility.Collapsed : Visibility.Visible;
    }

    public override void Shown()
    {
        // Rebuilding replaces the editor and what is typed in it, so leave an edit in
        // place while the same page is still open.
        if (_edit is not null && ReferenceEquals(_edit, _editShown)) return;
        // Edit sets _edit to a fresh clone and Close sets it to null, and both differ from this
        // value, so either one makes the next line rebuild.
        _editShown = _edit;

        _list.Children.Clear();
        var workspaces = E.Db.Workspaces();
        if (E.LastWorkspaceResult != "")
            _list.Children.Add(new Border
            {
                Margin = new Thickness(0, 0, 0, 14),
                Child = Kit.T("Last opened: " + E.LastWorkspaceResult, 12.5, Kit.Dim, wrap: true),
            });
        foreach (var ws in workspaces)
        {
            // Only the workspace whose Id matches the clone gets the editor; the rest show
            // summaries.
            var card = _edit?.Id == ws.Id ? Editor(_edit) : Summary(ws);
            card.Margin = new Thickness(0, 0, 0, 14);
            _list.Children.Add(card);
        }
        if (workspaces.Count == 0)
            _list.Children.Add(Kit.Card(Kit.T(
                "No workspaces yet. Arrange your windows and save them above.", 13, Kit.Dim)));
    }

    Border Summary(Workspace ws)
    {
        var top = Kit.Across(0,
            Ux.Main("Open", () =>
            {
                var result = E.OpenWorkspace(ws.Id);
                Say($"\"{ws.Name}\": {result}.");
            }),
            Ux.Ghost("Edit", () => { _edit = ws.Clone(); Shown(); }),
            Ux.Ghost("Duplicate", () =>
            {
                // The copy is stored with Id 0 and an empty shortcut, so it does not carry the
                // original's key, and it is no longer marked as an example.
                var copy = ws.Clone(); copy.Id = 0; copy.Name = ws.Name + " copy"; copy.Hotkey = ""; copy.Template = false;
                E.Db.Save(copy); E.RaiseChanged();
            }),
            Ux.Ghost("Delete", () =>
            {
                if (!Ux.Confirm("Trellis", $"Delete the workspace \"{ws.Name}\"? No app or window is closed.", "Delete")) return;
                // Shortcuts are re-registered after a delete, so a removed workspace's key is
                // dropped.
                E.Db.DeleteWorkspace(ws.Id); E.HotkeysChanged();
            }));
        // The buttons are docked right and added first, so the name and tags take the remaining
        // width on the left.
        DockPanel.SetDock(top, Dock.Right);

        var header = new DockPanel();
        header.Children.Add(top);
        var left = Kit.Across(10, Kit.T(ws.Name, 16, bold: true));
        if (ws.Template) left.Children.Add(Kit.Tag("Example: edit to suit", Kit.Watch));
        if (ws.Hotkey != "")
            // Red means the shortcut could not be registered.
            left.Children.Add(Kit.Tag(ws.Hotkey,
                E.HotkeyState.TryGetValue("Workspace:" + ws.Id, out var got) && !got.Ok ? Kit.Bad : Kit.Accent));
        header.Children.Add(left);

        // Two items A and B give "A → zone   ·   B → zone", each using its target's ZoneText.
        var names = string.Join("   ·   ", ws.Items.Select(i => i.Name + " → " + i.Target.ZoneText));
        return Kit.Card(Kit.Stack(8,
            header,
            Kit.T(names == "" ? "No apps yet." : names, 12.5, Kit.Dim, wrap: true),
            ws.MinimiseOthers ? Kit.T("Minimises everything else when opened.", 12, Kit.Faint) : new Border()));
    }

    Border Editor(Workspace ws)
    {
        var name = Ux.Field(ws.Name, 240);
        var hotkey = new HotkeyBox(ws.Hotkey, 190);
        var minimise = Kit.Check("Minimise every window that is not part of this workspace");
        minimise.IsChecked = ws.MinimiseOthers;
        var rows = new StackPanel();
        var editors = new List<(WorkspaceItem item, TextBox args, TargetEditor editor)>();
        var problem = Kit.T("", 12.5, Kit.Bad, wrap: true);

        var layouts = E.Layouts;
        var layoutPickers = new List<(string key, Picker picker)>();
        var layoutRows = new StackPanel();
        // Starts from the displays the workspace stores, then adds each connected display not
        // listed; the primary is skipped when a "" key, shown as "Main display", is already there.
        var keys = new List<string>(ws.Layouts.Keys);
        foreach (var m in Monitors.All)
            if (!keys.Contains(m.Key) && !(m.Primary && keys.Contains(""))) keys.Add(m.Key);
        foreach (var key in keys)
        {
            var mon = Monitors.ByKey(key);
            var picker = new Picker(200);
            picker.SetOptions(layouts.Select(l => (l.Name, (Brush?)null)),
                layouts.FindIndex(l => l.Id == (ws.Layouts.TryGetValue(key, out var id) ? id : (mon != null ? E.LayoutOf(mon).Id : 0L))));
            layoutPickers.Add((key, picker));
            var line = Kit.Across(10,
                Kit.T(mon == null ? "A display not connected now" : (key == "" ? "Main display" : $"Display {mon.Index}"), 12.5, Kit.Dim),
                picker);
            line.Margin = new Thickness(0, 0, 0, 6);
            layoutRows.Children.Add(line);
        }

        void Refill()
        {
            rows.Children.Clear();
            editors.Clear();
            for (var i = 0; i < ws.Items.Count; i++)
            {
                var item = ws.Items[i];
                // The index is copied so the arrows and Remove act on their own row.
                var index = i;
                var args = Ux.Field(item.Args, 250);
                args.ToolTip = "Launch arguments: what the app is started with, usually a file or folder.";
                var editor = new TargetEditor(item.Target);
                editors.Add((item, args, editor));
                var row = Kit.Across(
                    8,
                    Kit.Link("▲", () => Move(index, -1)), Kit.Link("▼", () => Move(index, 1)),
                    new Border { Width = 190, Child = Kit.Stack(0, Kit.T(item.Name, 13, bold: true), Kit.T(item.ExeName, 11.5, Kit.Faint)) },
                    args);
                if (item.ArgsGuessed) row.Children.Add(Kit.Tag("guessed", Kit.Watch));
                row.Children.Add(editor.Display);
                row.Children.Add(Kit.T("zone", 12.5, Kit.Dim));
                row.Children.Add(editor.Zones);
                // An item with no zones is placed as a maximised window or by exact position.
                if (item.Target.Zones.Count == 0)
                    row.Children.Add(Kit.T(item.Target.Maximised ? "(maximised)" : "(exact position)", 12, Kit.Faint));
                // Removal happens only after typing is kept, so a bad zone in any row blocks it.
                row.Children.Add(Kit.Link("Remove", () => { if (!KeepTyping()) return; ws.Items.RemoveAt(index); Refill(); }));
                // Gives every control in the row the same 10-wide gap on its right.
                foreach (UIElement child in row.Children) ((FrameworkElement)child).Margin = new Thickness(0, 0, 10, 0);
                row.Margin = new Thickness(0, 0, 0, 8);
                rows.Children.Add(row);
            }
            if (ws.Items.Count == 0)
                rows.Children.Add(Kit.T("No apps. Add one below.", 12.5, Kit.Dim));
        }

        // Stops at the first bad zone and returns false; rows after it are not copied, and the
        // caller makes no change.
        bool KeepTyping()
        {
            foreach (var (item, args, editor) in editors)
            {
                // Arguments the user changed are no longer a guess.
                if (args.Text.Trim() != item.Args) item.ArgsGuessed = false;
                item.Args = args.Text.Trim();
                if (!editor.Apply(item.Target))
                {
                    problem.Text = $"The zone for {item.Name} must be a number, or several joined with + (2+3).";
                    return false;
                }
            }
            return true;
        }

        void Move(int index, int by)
        {
            // Moves past either end are ignored: index 0 with by -1 gives -1 and returns.
            if (index + by < 0 || index + by >= ws.Items.Count || !KeepTyping()) return;
            (ws.Items[index], ws.Items[index + by]) = (ws.Items[index + by], ws.Items[index]);
            Refill();
        }

        void AddProgram()
        {
            var d = new Microsoft.Win32.OpenFileDialog { Filter = "Programs (*.exe)|*.exe", Title = "Choose a program" };
            // Typing is kept only after a program is chosen; cancelling the dialog changes
            // nothing.
            if (d.ShowDialog() != true || !KeepTyping()) return;
            ws.Items.Add(new WorkspaceItem
            {
                Exe = d.FileName,
                Name = Engine.FriendlyName(d.FileName),
                Target = new Target { Monitor = Monitors.Primary.Key, Zones = [0] },
            });
            Refill();
        }

        void AddWindow()
        {
            var win = Ux.PickWindow(E.Cfg, "Add an open window");
            if (win == null || !KeepTyping()) return;
            // For a window of class ApplicationFrameWindow no command line is read; otherwise
            // arguments read from it are marked guessed when not empty.
            var opener = win.Class == "ApplicationFrameWindow" ? "" : Engine.ArgsOf(Native.CommandLine(win.Pid));
            ws.Items.Add(new WorkspaceItem
            {
                Exe = win.Exe,
                Name = Engine.FriendlyName(win.Exe),
                Title = win.Title,
                AppId = win.AppId,
                Args = opener,
                ArgsGuessed = opener != "",
                Target = E.TargetOf(win.Hwnd),
            });
            Refill();
        }

        void SaveThis()
        {
            problem.Text = "";
            // The name is checked before KeepTyping, so an empty name is reported first.
            if (name.Text.Trim() == "") { problem.Text = "Give the workspace a name."; return; }
            if (!KeepTyping()) return;
            ws.Name = name.Text.Trim();
            ws.Hotkey = hotkey.Hotkey;
            ws.MinimiseOthers = minimise.IsChecked == true;
            // An edited workspace stops being an example.
            ws.Template = false;
            foreach (var (key, p) in layoutPickers)
                if (p.Selected >= 0) ws.Layouts[key] = layouts[p.Selected].Id;
            // This writes the clone, so the summary's original object is left as it was.
            E.Db.Save(ws);
            _edit = null;
            E.HotkeysChanged();
            Say($"\"{ws.Name}\" saved.");
        }

        // Dropping the clone makes Shown rebuild the list with summaries only.
        void Close() { _edit = null; Shown(); }

        // Fills the app rows once before the card is built; later changes call Refill again.
        Refill();
        return Kit.Card(Kit.Stack(14,
            Kit.Across(10, Kit.T("Name", 12.5, Kit.Dim), name, Kit.T("Shortcut", 12.5, Kit.Dim), hotkey),
            minimise,
            Kit.Stack(6, Kit.Caption("Zone layout per display"), layoutRows),
            Kit.Stack(6, Kit.Caption("Apps, in the order they are started"), rows,
                Ux.Note("The box after each app holds its launch arguments. Zone numbers refer to the layout chosen above; leave the zone empty to keep the exact position.")),
            Kit.Across(8, Ux.Ghost("Add a program…", AddProgram), Ux.Ghost("Add an open window…", AddWindow)),
            problem,
            Kit.Across(8, Ux.Main("Save", SaveThis), Ux.Ghost("Cancel", Close))));
    }
}
