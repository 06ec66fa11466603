/*
 * Builds a settings page that lists every hotkey action by group, each with an editable key box, a
 * note when the combination is taken or Trellis is paused, and a link back to its default. Edits
 * are written through E.Db.Change. The Win + arrow switch, the reset-all button and the per-row
 * reset links also call E.HotkeysChanged. Shown clears and rebuilds every row from the current
 * config and hotkey state, so the rows reflect the latest saved values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// Every shortcut, who holds it, and the switch for the Win + arrow keys. Combinations that
/// another program has won are shown here rather than pretended to work.
/// </summary>
public sealed class ShortcutsPage : PageBase
{
    private static Engine E => App.Engine;
    public override string Title => "Shortcuts";

    /// <summary>
    /// Holds the group sections and stays empty until Shown fills it.
    /// </summary>
    readonly StackPanel _groups = new();
    readonly CheckBox _winArrows;

    public ShortcutsPage()
    {
        _winArrows = Kit.Check("Use Win + arrow keys for zones, instead of Windows' own snapping");
        _winArrows.Click += (_, _) =>
        {
            // IsChecked is nullable, so an indeterminate state is saved as false.
            E.Db.Change(c => c.WinArrows = _winArrows.IsChecked.GetValueOrDefault());
            E.HotkeysChanged();
        };

        Content = Kit.Stack(14,
            _groups,
            Kit.Titled("Win + arrow keys", Kit.Stack(10,
                _winArrows,
                Ux.Note("Off unless you choose it. While it is off, Win + arrow keys remain Windows' own snapping " +
                        "and Trellis does not touch them. When on: Win+Left and Win+Right move the window to the " +
                        "previous and next zone, Win+Up fills its zone, Win+Down puts it back where it was. For " +
                        "windows Trellis leaves alone, the keys still go to Windows."))),
            Kit.Card(Kit.Stack(10,
                Ux.Note("Click a box and press the keys to change a shortcut; Backspace clears it. A shortcut " +
                        "needs at least one of Ctrl, Alt, Shift or Win. If Windows or another app already has a " +
                        "combination, Trellis says so here and does not take it. Shortcuts act on the active " +
                        "window. Windows does not deliver them to Trellis for a window whose app runs as " +
                        "administrator; see Settings."),
                Kit.Across(8,
                Ux.Ghost("Reset every shortcut to its default", () =>
                    {
                        if (!Ux.Confirm("Trellis", "Reset every shortcut to its default?", "Reset")) return;
                        // The per-row links reset a shortcut by removing its stored entry, so
                        // clearing the whole map resets every shortcut the same way.
                        E.Db.Change(c => c.Hotkeys.Clear());
                        E.HotkeysChanged();
                    }))), 16));
    }

    public override void Shown()
    {
        _winArrows.IsChecked = E.Cfg.WinArrows;
        _groups.Children.Clear();

        foreach (var grp in Actions.All.GroupBy(a => a.Group))
        {
            var stack = new StackPanel();
            foreach (var (act, name, def, _) in grp)
            {
                var box = new HotkeyBox(E.Cfg.HotkeyFor(act), 190);
                // Picking a key stores it under the action's name, but unlike the reset paths it
                // does not call HotkeysChanged.
                box.Picked += () => E.Db.Change(c => c.Hotkeys[act.ToString()] = box.Hotkey);

                var label = Kit.T(name, 13);
                label.Width = 330;

                var row = Kit.Across(12, label, box);
                // A conflict message takes priority over the paused note. The paused note is never
                // shown for the Pause action itself or for a row with an empty shortcut.
                if (E.HotkeyState.TryGetValue(act.ToString(), out var info) && !info.Ok)
                    row.Children.Add(Kit.T(info.Why, 12.5, Kit.Bad));
                else if (E.Cfg.Paused && act != Act.Pause && box.Hotkey != "")
                    row.Children.Add(Kit.T("Off while Trellis is paused", 12.5, Kit.Faint));

                // The link appears whenever the current shortcut differs from the default. If the
                // default is empty it reads "Clear": for example, def "" with box "Ctrl+K" gives
                // Clear, and def "Ctrl+K" gives "Reset to Ctrl+K".
                if (box.Hotkey != def)
                    row.Children.Add(Kit.Link(def == "" ? "Clear" : "Reset to " + def, () =>
                    {
                        E.Db.Change(c => c.Hotkeys.Remove(act.ToString()));
                        E.HotkeysChanged();
                    }));

                row.Margin = new Thickness(0, 0, 0, 8);
                stack.Children.Add(row);
            }
            var titled = Kit.Titled(grp.Key, stack);
            titled.Margin = new Thickness(0, 0, 0, 14);
            _groups.Children.Add(titled);
        }

        // Counts the failures across all of HotkeyState, so 1 gives "1 shortcut is" and 3 gives "3
        // shortcuts are". The banner is inserted at index 0 so it sits above the groups.
        int taken = E.HotkeyState.Count(h => !h.Value.Ok);
        if (taken > 0)
            _groups.Children.Insert(0, new Border
            {
                Margin = new Thickness(0, 0, 0, 14),
                Child = Kit.T(taken + " shortcut" + (taken == 1 ? " is" : "s are") +
                              " not working because the combination is already taken. They are marked below.",
                              13, Kit.Watch, true, true),
            });
    }
}
