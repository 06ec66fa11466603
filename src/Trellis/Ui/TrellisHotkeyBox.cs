using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>A box that records a shortcut. Click, every hotkey is suspended, press the keys.
/// Backspace or Delete clears it, Escape leaves it as it was.</summary>
public sealed class HotkeyBox : TextBox
{
    public string Hotkey { get; private set; } = "";

    public event Action? Picked;

    public HotkeyBox(string hotkey, double width = 190)
    {
        Style = (Style?)Application.Current.FindResource(typeof(TextBox));
        Width = width; IsReadOnly = true; Cursor = Cursors.Hand; VerticalAlignment = VerticalAlignment.Center;
        Set(hotkey);

        // Hotkeys are suspended while the box has focus, so pressing an existing shortcut records
        // it instead of triggering it. Losing focus resumes them and redraws the stored value.
        GotKeyboardFocus += delegate { App.Engine.SuspendHotkeys(true); Text = "Press the keys…"; };
        LostKeyboardFocus += delegate { App.Engine.SuspendHotkeys(false); Set(Hotkey); };

        PreviewKeyDown += (_, e) =>
        {
            // Every key is swallowed so typing never edits the text or moves focus.
            e.Handled = true;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            var raw = e.Key == Key.System ? e.SystemKey : e.Key;
            // Backspace or Delete on its own takes the shortcut off.
            if (raw is Key.Back or Key.Delete && Keyboard.Modifiers == ModifierKeys.None) { Hotkey = ""; Picked?.Invoke(); Keyboard.ClearFocus(); return; }
            // Escape leaves focus without touching Hotkey, and losing focus restores its text.
            if (raw == Key.Escape) { Keyboard.ClearFocus(); return; }
            var mods = Keyboard.Modifiers;
            var win = Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin);
            // An empty result, as for a bare modifier press, keeps listening for a full
            // combination.
            if (Engine.HotkeyText(raw, mods.HasFlag(ModifierKeys.Control), mods.HasFlag(ModifierKeys.Alt), mods.HasFlag(ModifierKeys.Shift), win) is var text && text != "") { Hotkey = text; Picked?.Invoke(); Keyboard.ClearFocus(); }
        };
    }

    public void Set(string hotkey)
    {
        Hotkey = hotkey;
        Text = hotkey == "" ? "None" : hotkey;
        Foreground = hotkey == "" ? Kit.Faint : Kit.Fg;
    }
}

/// <summary>Where one action sends a window: a display and, optionally, zones.
/// No zones keeps the exact position it was saved at.</summary>
sealed class TargetEditor
{
    public readonly Picker Display = new Picker(170);
    public readonly TextBox Zones = Ux.Field("", 64);
    readonly List<string> _keys = [];

    public TargetEditor(Target t)
    {
        var options = new List<(string, Brush?)>();
        foreach (var m in Monitors.All)
        {
            _keys.Add(m.Key);
            options.Add(($"Display {m.Index}" + (m.Primary ? " (main)" : ""), null));
        }
        // An empty target monitor means the primary display.
        var idx = t.Monitor == ""
            ? Monitors.All.ToList().FindIndex(m => m.Primary) : _keys.IndexOf(t.Monitor);
        // A saved display that is not connected now gets its own entry, so saving does not
        // silently switch it to another display.
        if (idx < 0) { _keys.Add(t.Monitor); options.Add(("A display not connected now", null)); idx = _keys.Count - 1; }
        Display.SetOptions(options, idx);
        // The picker is hidden with only one choice, and Apply then leaves the monitor unchanged.
        Display.Visibility = _keys.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        // Zones are stored from 0 and shown from 1, e.g. [1,2] shows as "2+3".
        Zones.Text = string.Join("+", t.Zones.Select(z => z + 1));
        Zones.ToolTip = "Zone number, or several joined with + to span them (2+3). Leave empty to keep the exact position it was saved at.";
    }

    /// <summary>Write back, returns false on a bad zone list, so a save does not go on.</summary>
    public bool Apply(Target t)
    {
        var zones = new List<int>();
        foreach (var part in Zones.Text.Split(new[] { '+', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Accepts 1 to 99 separated by +, comma or space; one bad part rejects the whole list
            // and leaves t untouched.
            if (!int.TryParse(part, out var n) || n < 1 || n > 99) return false;
            zones.Add(n - 1);
        }
        // Duplicates are dropped and the list sorted, so "3+2+3" is stored as [1,2].
        t.Zones = zones.Distinct().Order().ToList();
        if (Display.Selected >= 0 && _keys.Count > 1) t.Monitor = _keys[Display.Selected];
        return true;
    }
}
