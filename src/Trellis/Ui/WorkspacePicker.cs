using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// A small pop-up for opening a saved workspace from the keyboard. It appears in the middle of the screen, lists the
/// workspaces with the digit that opens each of the first nine, moves with the arrow keys, and opens with Enter or a click.
/// It closes itself as soon as it loses focus, so a stray glance away does not leave it behind.
/// </summary>
public sealed class WorkspacePicker : Window
{
    /// <summary>
    /// Row order matches the workspace list, so list index and digit key index agree.
    /// </summary>
    private readonly List<(Workspace Item, Border Row)> _rows = new();
    private int _index;

    public WorkspacePicker(List<Workspace> all, Action<Workspace> open)
    {
        Title = "Open a workspace";
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        Topmost = true;
        ResizeMode = ResizeMode.NoResize;
        SizeToContent = SizeToContent.Height;
        Width = 380;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        FontFamily = new FontFamily("Segoe UI");
        UseLayoutRounding = true;

        var list = new StackPanel();
        for (int i = 0; i < all.Count; i++)
        {
            var ws = all[i];
            var row = new Border { Padding = new Thickness(12, 9, 12, 9), CornerRadius = new CornerRadius(7), Cursor = Cursors.Hand, Background = Brushes.Transparent };

            var line = new DockPanel();
            // Only the first nine rows show a digit, matching the D1–D9 keys.
            var num = Kit.T(i < 9 ? (i + 1).ToString() : "", 12, Kit.Faint);
            DockPanel.SetDock(num, Dock.Right);
            line.Children.Add(num);
            line.Children.Add(Kit.Stack(1,
                Kit.T(ws.Name, 14, bold: true),
                Kit.T(ws.Items.Count == 1 ? "1 app" : $"{ws.Items.Count} apps", 12, Kit.Dim)));
            row.Child = line;

            var index = i;
            row.MouseEnter += (_, _) => Select(index);
            // The pop-up closes before open runs, so whatever open shows is not hidden behind a
            // topmost pop-up.
            row.MouseLeftButtonUp += (_, _) => { Close(); open(ws); };

            list.Children.Add(row);
            _rows.Add((ws, row));
        }

        if (all.Count == 0) list.Children.Add(Kit.T("No workspaces yet. Save one from the Workspaces page.", 13, Kit.Dim, wrap: true));

        Content = new Border
        {
            Background = Kit.Panel,
            BorderBrush = Kit.Line,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(10),
            Child = Kit.Stack(8, Kit.Caption("Open a workspace"), list),
        };

        Select(0);
        // Closing may already be under way when deactivation fires, so any error from a second
        // Close is ignored.
        Deactivated += (_, _) => { try { Close(); } catch { } };

        PreviewKeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape) { Close(); return; }
            if (e.Key == Key.Down) { Select(_index + 1); return; }
            if (e.Key == Key.Up) { Select(_index - 1); return; }
            // The count check guards the empty list, where _index stays 0 and there is no row.
            if (e.Key == Key.Enter && _rows.Count > 0) { var ws = _rows[_index].Item; Close(); open(ws); return; }
            // Digits beyond the row count are ignored; only D1–D9 on the main row are handled, not
            // the number pad.
            if (e.Key >= Key.D1 && e.Key <= Key.D9 && e.Key - Key.D1 < _rows.Count)
            {
                var ws = _rows[e.Key - Key.D1].Item;
                Close();
                open(ws);
            }
        };
    }

    private void Select(int index)
    {
        if (_rows.Count == 0) return;
        // Wraps in both directions: Up from 0 with 5 rows gives (−1+5)%5 = 4, and Down from the
        // last row returns to 0.
        _index = (index + _rows.Count) % _rows.Count;
        for (int i = 0; i < _rows.Count; i++)
            _rows[i].Row.Background = i == _index ? Kit.Panel2 : Brushes.Transparent;
    }
}
