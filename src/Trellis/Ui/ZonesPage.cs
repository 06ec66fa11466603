/*
 * Settings page for zone layouts: the user picks a display, chooses or builds a layout, edits its
 * zones in a ZoneEditor, and manages saved display profiles. Shown rebuilds the display pills, the
 * layout list and the profile list from the engine, and it runs again after almost every change.
 * Load puts a clone of a layout into _edit and the form fields, so edits do not touch the stored
 * layout. Save later writes a clone back through E.Db and calls E.LayoutsChanged. _monKey picks
 * the display being edited, and _edit is the layout open in the editor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

public sealed class ZonesPage : PageBase
{
    readonly StackPanel _displays = new() { Orientation = Orientation.Horizontal };
    readonly StackPanel _list = new(), _profiles = new();
    readonly TextBox _name, _gap, _margin, _columns, _rows;
    readonly TextBlock _note, _summary, _selected;
    readonly Picker _templates = new Picker(190);
    readonly ZoneEditor _editor = new ZoneEditor();

    /// <summary>
    /// Display being edited; Shown resets it to the primary display's key when it is empty or no
    /// longer connected.
    /// </summary>
    string _monKey = "";
    /// <summary>
    /// Layout open in the editor; null makes the next Shown load the layout in use on the chosen
    /// display.
    /// </summary>
    ZoneLayout? _edit;

    public override string Title => "Zones";

    static Engine E => App.Engine;
    /// <summary>
    /// Falls back to Monitors.Primary when _monKey matches no connected display.
    /// </summary>
    Mon Mon => Monitors.ByKey(_monKey) ?? Monitors.Primary;

    public ZonesPage()
    {
        _name = Ux.Field("", 220);
        _gap = Ux.Field("0", 50);
        _margin = Ux.Field("0", 50);
        _columns = Ux.Field("3", 40);
        _rows = Ux.Field("2", 40);
        _note = Kit.T("", 12.5, Kit.Dim, wrap: true);
        _summary = Kit.T("", 12.5, Kit.Dim, wrap: true);
        _selected = Kit.T("", 12.5, Kit.Dim);

        _templates.SetOptions(Templates.All.Select(t => (t.Name, (Brush?)null)), -1);
        // Clears the picker's selection after creating, so it shows no template.
        _templates.Picked += i => { NewLayout(Templates.All[i].Name, Templates.All[i].Make()); _templates.Select(-1); };
        _editor.Edited += () => _selected.Text = _editor.Selected >= 0 ? $"Zone {_editor.Selected + 1} selected" : "";

        var newRow = Kit.Across(8, Kit.T("New layout from", 12.5, Kit.Dim), _templates, Kit.T("or a grid of", 12.5, Kit.Dim), _columns,
            Kit.T("×", 12.5, Kit.Dim), _rows, Ux.Ghost("Create grid", () =>
            {
                // Both counts must parse and lie in 1..8; "3" and "2" give "Grid 3 × 2", while
                // "0", "9" or text stop with a message.
                if (!int.TryParse(_columns.Text, out var cols) || !int.TryParse(_rows.Text, out var rows)
                    || cols < 1 || rows < 1 || cols > 8 || rows > 8) { Say("A grid needs 1 to 8 columns and rows.", true); return; }
                NewLayout($"Grid {cols} × {rows}", Templates.Grid(cols, rows));
            }));
        var wrap = new WrapPanel();
        foreach (var step in new Button[]
        {
            Ux.Ghost("Split side by side", () => _editor.Split(true)),
            Ux.Ghost("Split top and bottom", () => _editor.Split(false)),
            Ux.Ghost("Add a zone on top", _editor.Add),
            Ux.Ghost("Delete zone", _editor.Delete),
            Ux.Ghost("Renumber", _editor.Renumber),
        })
        { step.Margin = new Thickness(0, 0, 8, 8); wrap.Children.Add(step); }

        var card = Kit.Card(Kit.Stack(12, Kit.Across(10, Kit.T("Name", 12.5, Kit.Dim), _name, _selected),
            _editor, wrap,
            Kit.Across(8, Kit.T("Gap between zones", 12.5, Kit.Dim), _gap,
                Kit.T("px     Margin at the screen edge", 12.5, Kit.Dim), _margin, Kit.T("px  (at 100% scaling)", 12.5, Kit.Dim)),
            Kit.Across(8, Ux.Main("Save", () => Save(false)), Ux.Main("Save and use on this display", () => Save(true)), Ux.Ghost("Duplicate", Duplicate), Ux.Ghost("Delete layout", Delete)),
            _note, Ux.Note("Click a zone to select it. Drag a border to move it: every zone on that border moves with it, so they stay edge to edge. Hold Ctrl while dragging to move only one zone's edge, and drag inside a zone to move it whole: zones may overlap. Zone numbers are what the \"move to zone N\" shortcuts use.")), 16);

        // Moves each child out of the row into a WrapPanel. The children are removed first because
        // a WPF element can have only one parent, and ToList takes a snapshot because the loop
        // changes the collection.
        static UIElement Wrapped(StackPanel row)
        {
            var wrapped = new WrapPanel();
            foreach (var child in row.Children.Cast<FrameworkElement>().ToList())
            {
                row.Children.Remove(child);
                child.Margin = new Thickness(0, 0, 8, 8);
                wrapped.Children.Add(child);
            }
            return wrapped;
        }

        Content = Kit.Stack(14,
            Kit.Card(Kit.Stack(10, _displays, _summary), 16),
            Kit.Row(14, [1, 2.4], [Kit.Stack(14, Kit.Titled("Layouts", Kit.Stack(10, _list)), Kit.Titled("New layout", Wrapped(newRow))), card]),
            Kit.Titled("Display profiles", Kit.Stack(10, Ux.Note("Trellis recognises each combination of displays (laptop alone, docked, projector) and keeps a separate choice of layout per display for each one. When the displays change, the layouts for that combination are applied by themselves."), _profiles)));
    }

    void Say(string text, bool problem = false) { _note.Text = text; _note.Foreground = problem ? Kit.Bad : Kit.Good; }

    public override void Shown()
    {
        Monitors.Refresh();
        if (Monitors.ByKey(_monKey) is null || _monKey == "") _monKey = Monitors.Primary.Key;

        _displays.Children.Clear();
        // The DPI is shown as a whole percent of 96, so 144 gives 144*100/96 = 150%. Math.Max
        // selects the first pill when no display matches _monKey.
        _displays.Children.Add(Kit.Pills(Monitors.All.Select((m, i) => (m.Name + (m.Primary ? "  (main)" : "") + $"  ·  {m.Dpi * 100 / 96}%", i)).ToArray(), Math.Max(0, Monitors.All.ToList().FindIndex(m => m.Key == _monKey)), i =>
        {
            // Switching display drops _edit, so the redraw loads that display's layout in use.
            _monKey = Monitors.All[i].Key; _edit = null; Shown();
        }));
        _summary.Text = Monitors.All.Count == 1
            ? "One display is connected. With more than one, each gets its own layout, chosen here."
            : "Choose a display, then the layout it uses. Each display has its own.";

        var layouts = E.Layouts;
        var inUse = E.LayoutOf(Mon);
        // Also reloads when the layout being edited is no longer in the engine's list, for example
        // after it was deleted.
        if (_edit is null || layouts.All(l => l.Id != _edit.Id)) Load(inUse);

        _list.Children.Clear();
        foreach (var l in layouts)
        {
            bool current = l.Id == inUse.Id, select = l.Id == _edit?.Id;
            var row = new Border
            {
                Padding = new Thickness(10, 8, 10, 8), CornerRadius = new CornerRadius(7), Cursor = Cursors.Hand,
                Background = select ? Kit.Panel2 : Brushes.Transparent, BorderBrush = select ? Kit.Accent : Brushes.Transparent, BorderThickness = new Thickness(1),
            };
            var line = new DockPanel();
            if (current)
            {
                var tag = Kit.Tag("In use", Kit.Accent);
                DockPanel.SetDock(tag, Dock.Right);
                line.Children.Add(tag);
            }
            else
            {
                // Applies this layout to the display chosen in the pills, not the one being edited
                // elsewhere.
                var link = Kit.Link("Use", () => E.SetLayout(Mon, l.Id, true));
                link.VerticalAlignment = VerticalAlignment.Center;
                DockPanel.SetDock(link, Dock.Right);
                line.Children.Add(link);
            }
            line.Children.Add(Kit.Stack(1, Kit.T(l.Name, 13.5, bold: true),
                Kit.T(l.Zones.Count switch { 1 => "1 zone", var n => n + " zones" }, 12, Kit.Dim)));
            row.Child = line;
            // Clicking loads a fresh clone, which discards unsaved edits in the form, then redraws
            // to move the highlight.
            row.MouseLeftButtonUp += delegate { Load(l); Shown(); };
            _list.Children.Add(row);
        }

        _profiles.Children.Clear();
        foreach (var profile in E.Db.Profiles())
        {
            var here = profile.Key == Monitors.ProfileKey;
            var line = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            // The profile connected now cannot be forgotten; only the others get a Forget link.
            if (here)
            {
                var tag = Kit.Tag("Connected now", Kit.Good);
                DockPanel.SetDock(tag, Dock.Right);
                line.Children.Add(tag);
            }
            else
            {
                var link = Kit.Link("Forget", () => { E.Db.DeleteProfile(profile.Key); Shown(); });
                DockPanel.SetDock(link, Dock.Right);
                line.Children.Add(link);
            }
            // LastSeen holds Unix seconds, converted to a local date for display.
            line.Children.Add(Kit.T(profile.Summary
                + (here ? "" : $"   ·   last seen {DateTimeOffset.FromUnixTimeSeconds(profile.LastSeen).LocalDateTime:d MMM yyyy}"),
                12.5, here ? Kit.Fg : Kit.Dim));
            _profiles.Children.Add(line);
        }
    }

    void Load(ZoneLayout layout)
    {
        _edit = layout.Clone();
        _name.Text = _edit.Name; _gap.Text = _edit.Gap.ToString(); _margin.Text = _edit.Margin.ToString();
        // The editor gets the work area's width-to-height ratio; 1920 by 1040 gives about 1.85.
        // Math.Max keeps a zero height from dividing by zero.
        var work = Mon.Work; _editor.Load(_edit, (double)work.W / Math.Max(1, work.H));
        _selected.Text = ""; _note.Text = "";
    }

    void NewLayout(string name, List<Zone> zones)
    {
        var taken = E.Layouts.Select(l => l.Name).ToHashSet();
        var unique = name;
        // Appends a number until the name is free: if "Grid 3 × 2" is taken, it tries "Grid 3 × 2
        // 2", then "Grid 3 × 2 3".
        for (var n = 2; taken.Contains(unique); n++) unique = $"{name} {n}";
        var layout = new ZoneLayout { Name = unique, Zones = zones };
        // The new layout is stored at once, so it appears in the list before the user edits or
        // saves it.
        E.Db.Save(layout);
        _edit = layout.Clone();
        E.LayoutsChanged();
        Load(layout);
        Shown();
        Say("\"" + unique + "\" created. Edit it below, then save.", false);
    }

    void Save(bool use)
    {
        if (_edit is null) return;
        if (_name.Text.Trim() == "") { Say("Give the layout a name.", true); return; }
        // Gap and margin must both parse as whole numbers from 0 to 200; on the first failure
        // nothing is written.
        if (!int.TryParse(_gap.Text, out var gap) || gap < 0 || gap > 200 || !int.TryParse(_margin.Text, out var margin) || margin < 0 || margin > 200)
        { Say("Gap and margin are whole pixels from 0 to 200.", true); return; }
        _edit.Name = _name.Text.Trim();
        _edit.Gap = gap;
        _edit.Margin = margin;
        // Stores a clone, so later edits in _edit stay unsaved until the next Save.
        E.Db.Save(_edit.Clone());
        E.LayoutsChanged();
        // Reapplies the layout to every display that already uses it, so edits take effect there.
        // With use, it also applies to the display being edited.
        foreach (var m in Monitors.All)
            if ((m.Key == Mon.Key && use) || E.LayoutOf(m).Id == _edit.Id)
                E.SetLayout(m, _edit.Id, true);
        Shown();
        Say(use ? "Saved, and in use on " + Mon.Name + "." : "Saved.", false);
    }

    void Duplicate()
    {
        if (_edit is null) return;
        // Zones are cloned one by one so the copy shares no zone objects with the source;
        // NewLayout then makes the " copy" name unique.
        NewLayout(_edit.Name + " copy", _edit.Zones.Select(z => z.Clone()).ToList());
    }

    void Delete()
    {
        if (_edit is null) return;
        // Deleting is refused while only one layout remains.
        if (E.Layouts.Count <= 1) { Say("Keep at least one layout.", true); return; }
        if (!Ux.Confirm("Trellis", "Delete the layout \"" + _edit.Name + "\"? Workspaces and rules that use it fall back to another layout.", "Delete")) return;
        E.Db.DeleteLayout(_edit.Id);
        // Clearing _edit makes Shown load whatever layout the display now uses.
        _edit = null;
        E.LayoutsChanged();
        Shown();
    }
}
