using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Trellis.Ui;

/// <summary>
/// A drop-down list of names, each in an optional colour. Picked is raised only for the user's own
/// choice: SetOptions and Select change the choice quietly.
/// </summary>
public sealed class Picker : ComboBox
{
    private bool _quiet;

    public event Action<int>? Picked;

    /// <summary>The index chosen, or -1 for none.</summary>
    public int Selected => SelectedIndex;

    public Picker(double width)
    {
        Width = width;
        VerticalAlignment = VerticalAlignment.Center;
        SelectionChanged += (_, _) => { if (!_quiet && SelectedIndex >= 0) Picked?.Invoke(SelectedIndex); };
    }

    public void SetOptions(IEnumerable<(string Text, Brush? Color)> options, int selected)
    {
        // Clearing leaves nothing selected, which raises no Picked.
        Items.Clear();
        foreach (var (text, color) in options)
        {
            var item = new TextBlock { Text = text };
            if (color is not null) item.Foreground = color;
            Items.Add(item);
        }
        Select(selected);
    }

    public void Select(int index)
    {
        _quiet = true;
        SelectedIndex = index;
        _quiet = false;
    }
}
