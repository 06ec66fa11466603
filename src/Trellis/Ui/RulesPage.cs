/*
 * Shows the saved app rules as editable rows and keeps a working list of Rule objects in _rules
 * that is separate from the database until Save. Build recreates one row per rule and records its
 * controls in _editors. Collect copies what is typed in those controls back into the Rule objects.
 * Every action that rebuilds the rows (add, delete, pick a window) calls Collect first so typing
 * survives the rebuild. Shown reloads from E.Db only when no unsaved rule is in hand.
 */
using System.Windows.Controls;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// App rules: always open this app in this place.
/// </summary>
public sealed class RulesPage : PageBase
{
    public override string Title => "Rules";
    static Engine E => App.Engine;

    readonly StackPanel _rows = new();
    readonly TextBlock _note = Kit.T("", 12.5, Kit.Dim, wrap: true);
    readonly CheckBox _on = Kit.Check("Apply rules to newly opened windows");
    /// <summary>
    /// Holds exactly the rows Build created last, in the same order as _rules; Collect reads it
    /// back.
    /// </summary>
    readonly List<(Rule rule, CheckBox on, TextBox exe, TextBox title, TargetEditor editor)> _editors = new();
    List<Rule> _rules = [];
    bool _loaded;

    public RulesPage()
    {
        // The setting is written through E.Db.Change before E.Apply is called, so Apply sees the
        // new value.
        _on.Click += (_, _) => { E.Db.Change(c => c.RulesOn = _on.IsChecked == true); E.Apply(); };

        Content = Kit.Stack(14, Kit.Titled("App rules", Kit.Stack(12,
            Ux.Note("A rule says: always open this app in this zone on this display. It is applied when a window of that app " +
                    "appears, not to windows already open. The app is matched by its program name (notepad.exe), and optionally " +
                    "only when the window's title contains some text."),
            _on,
            _rows,
            Kit.Across(8,
                Ux.Main("Save rules", Save),
                Ux.Ghost("Add a rule", () =>
                {
                    Collect();
                    // The new rule starts on the primary display in zone 0 and has no program
                    // name, so Save rejects it until one is typed.
                    _rules.Add(new Rule { Target = new Target { Monitor = Monitors.Primary.Key, Zones = [0] } });
                    Build();
                }),
                Ux.Ghost("Add from an open window…", AddWindow)),
            _note)));
    }

    public override void Shown()
    {
        _on.IsChecked = E.Cfg.RulesOn;
        // Only reload when the list is idle; a rebuild mid-edit would throw the typing away.
        if (_loaded && IsVisible)
        {
            // A rule with Id 0 has not been saved yet, so reloading would drop it.
            if (_rules.Any(r => r.Id == 0)) return;    // unsaved work in hand
        }
        _rules = E.Db.Rules();
        _loaded = true;
        Build();
    }

    /// <summary>
    /// Column heads line up with the row controls: the 34-wide checkbox plus the row's 10 spacing
    /// gives the 44-wide "On" head, and 166 + 10 gives 176 for "Program".
    /// </summary>
    void Build()
    {
        _rows.Children.Clear();
        _editors.Clear();
        TextBlock Head(string text, double width)
        {
            var t = Kit.T(text, 11.5, Kit.Dim, true);
            t.Width = width;
            t.Margin = new System.Windows.Thickness(0, 0, 0, 6);
            return t;
        }

        if (_rules.Count > 0)
            _rows.Children.Add(Kit.Across(0,
                Head("On", 44), Head("Program", 176), Head("Title contains (optional)", 216), Head("Where", 200)));

        for (var i = 0; i < _rules.Count; i++)
        {
            var rule = _rules[i];
            // The loop index is copied so each Delete closure removes its own row, not the last
            // value of i.
            var index = i;
            var on = new CheckBox { IsChecked = rule.Enabled, VerticalAlignment = System.Windows.VerticalAlignment.Center, Width = 34 };
            var exe = Ux.Field(rule.Exe, 166);
            var title = Ux.Field(rule.Title, 206);
            var editor = new TargetEditor(rule.Target);
            _editors.Add((rule, on, exe, title, editor));

            var row = Kit.Across(10, on, exe, title, editor.Display, Kit.T("zone", 12.5, Kit.Dim), editor.Zones,
                Kit.Link("Delete", () => { Collect(); if (rule.Id != 0) E.Db.DeleteRule(rule.Id); _rules.RemoveAt(index); Build(); }));
            row.Margin = new System.Windows.Thickness(0, 0, 0, 8);
            _rows.Children.Add(row);
        }

        if (_rules.Count == 0)
            _rows.Children.Add(Kit.T("No rules yet.", 12.5, Kit.Dim));
    }

    /// <summary>
    /// Returns false when a zone does not parse, or when a target has neither zones nor an exact
    /// Rect.
    /// </summary>
    bool Collect()
    {
        // Every row is copied back, even after a bad one, so a rebuild keeps the typing in the
        // rows below it; the first bad zone is reported.
        var ok = true;
        foreach (var (rule, on, exe, title, editor) in _editors)
        {
            rule.Enabled = on.IsChecked == true;
            rule.Exe = exe.Text.Trim();
            rule.Title = title.Text.Trim();
            if (!editor.Apply(rule.Target) || (rule.Target.Zones.Count == 0 && rule.Target.Rect == null))
            {
                if (ok) Say($"The zone for {(rule.Exe == "" ? "the new rule" : rule.Exe)} must be a number, or several joined with + (2+3).", true);
                ok = false;
            }
        }
        return ok;
    }

    void Save()
    {
        if (!Collect()) return;
        if (_rules.Any(r => r.Exe == "")) { Say("Every rule needs a program name, such as notepad.exe.", true); return; }
        // Runs only after Collect and the name check have passed, so no rule is written while any
        // row is invalid.
        foreach (var r in _rules) E.Db.Save(r);
        Say("Rules saved. They apply to windows opened from now on.");
        Build();
    }

    void AddWindow()
    {
        var win = Ux.PickWindow(E.Cfg, "Make a rule from an open window");
        if (win is null) return;
        Collect();
        var target = E.TargetOf(win.Hwnd);
        // When the window is not in a zone, the nearest zone on its own display is used; a
        // negative result from Nearest becomes zone 0.
        if (target.Zones.Count == 0)
        {
            var mon = Monitors.Of(win.Hwnd);
            target = new Target { Monitor = mon.Key, Zones = [Math.Max(0, ZoneMath.Nearest(E.RectsOf(mon), Native.Visible(win.Hwnd)))] };
        }
        _rules.Add(new Rule { Exe = win.ExeName, Target = target });
        Build();
        Say($"Rule for {win.ExeName} added; it goes to zone {target.ZoneText}. Save to keep it.");
    }

    void Say(string text, bool problem = false) { _note.Text = text; _note.Foreground = problem ? Kit.Bad : Kit.Good; }
}
