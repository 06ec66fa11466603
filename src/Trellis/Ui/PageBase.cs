using System.Windows.Controls;

namespace Trellis.Ui;

/// <summary>A page of the main window. Each page builds its Content once and refreshes it in Shown.</summary>
public abstract class PageBase : UserControl
{
    /// <summary>The name in the side bar and the heading above the page.</summary>
    public abstract string Title { get; }

    /// <summary>Called each time the page comes into view, and when the app's state changes while it is shown.</summary>
    public abstract void Shown();
}
