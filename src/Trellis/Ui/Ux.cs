using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>Small building blocks shared by dialogs and overlay windows.</summary>
public static class Ux
{
    /// <summary>A toolbar-style text button.</summary>
    public static Button Ghost(string text, Action click)
    {
        // Requires a "Ghost" style in application resources; a missing key throws
        // ResourceNotFoundException.
        var b = new Button { Content = text, Style = (Style)Application.Current.FindResource("Ghost"), VerticalAlignment = VerticalAlignment.Center };
        b.Click += (_, _) => click();
        return b;
    }

    /// <summary>A small primary button (Add, Save, OK...).</summary>
    public static Button Main(string text, Action click)
    {
        var b = Kit.Btn(text, click);
        b.VerticalAlignment = VerticalAlignment.Center;
        return b;
    }

    /// <summary>An inline text box.</summary>
    public static TextBox Field(string text, double width) => new() { Text = text, Width = width, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };

    /// <summary>Small helper text.</summary>
    public static TextBlock Note(string text) => Kit.T(text, 12, Kit.Faint, wrap: true);

    /// <summary>Asks Windows to draw the title bar to match the current theme. If attribute 20 is refused, the older
    /// attribute 19 is tried. Best effort only.</summary>
    public static void DarkTitle(Window w)
    {
        try
        {
            var h = new System.Windows.Interop.WindowInteropHelper(w).Handle;
            // The handle is zero until the window is shown or sourced, so calling this before
            // SourceInitialized does nothing.
            if (h == 0) return;
            var on = Kit.IsDark ? 1 : 0;
            // The attribute value is a 4-byte BOOL; a nonzero HRESULT means this attribute was
            // refused, so the fallback is tried.
            if (Native.DwmSetWindowAttribute(h, 20, ref on, 4) != 0)
                Native.DwmSetWindowAttribute(h, 19, ref on, 4);
        }
        catch { }
    }

    /// <summary>A styled dialog window around the given content. Escape closes it, and it is owned by the main window when
    /// that is visible so it stays on top of it; otherwise it is centred on the screen.</summary>
    public static Window Dialog(string title, UIElement content, double width)
    {
        var dlg = new Window
        {
            Title = title, Width = width, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize,
            Background = Kit.Bg, FontFamily = new FontFamily("Segoe UI"), WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ShowInTaskbar = false, UseLayoutRounding = true,
            Content = new Border { Padding = new Thickness(22), Child = content },
        };

        // Only a visible main window can own the dialog; owning by a hidden window would centre it
        // on something off screen.
        var owner = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
        if (owner != null && owner.IsVisible) dlg.Owner = owner;
        else dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        // The native handle first exists at SourceInitialized, so the title-bar call is made there
        // and not earlier.
        dlg.SourceInitialized += (_, _) => DarkTitle(dlg);
        dlg.PreviewKeyDown += (_, e) => { if (e.Key == Key.Escape) dlg.Close(); };
        return dlg;
    }

    /// <summary>Asks for a single line of text. Returns null if the user cancels.</summary>
    public static string? Ask(string title, string question, string initial = "")
    {
        var box = Field(initial, 360);
        string? answer = null;
        Window? w = null;

        // Blank or whitespace-only input keeps the dialog open, so a non-null answer is always
        // trimmed and non-empty.
        void Ok() { if (box.Text.Trim() is { Length: > 0 } t) { answer = t; w!.Close(); } }

        w = Dialog(title, Kit.Stack(14,
            Kit.T(question, 13, wrap: true),
            box,
            Kit.Across(0, Main("OK", Ok), Ghost("Cancel", () => w!.Close()))), 420);

        // Enter goes through Ok, so it obeys the same non-empty rule as the button.
        box.KeyDown += (_, e) => { if (e.Key == Key.Enter) Ok(); };
        w.Loaded += (_, _) => { box.Focus(); box.SelectAll(); };
        w.ShowDialog();
        return answer;
    }

    /// <summary>
    /// Returns true only when the yes button was pressed; Escape, Cancel or closing the window all
    /// give false.
    /// </summary>
    public static bool Confirm(string title, string question, string yes = "Yes")
    {
        var ok = false;
        // Assigned just below; the button lambdas only run after ShowDialog, by which point w is
        // set.
        Window w = null!;
        w = Dialog(title, Kit.Stack(16,
            Kit.T(question, 13, wrap: true),
            Kit.Across(0, Main(yes, () => { ok = true; w.Close(); }), Ghost("Cancel", () => w.Close()))), 440);
        w.ShowDialog();
        return ok;
    }

    /// <summary>A picker listing every window Trellis can manage. Click to choose. Returns null on cancel.</summary>
    public static WinInfo? PickWindow(Settings cfg, string title)
    {
        WinInfo? picked = null;
        Window w = null!;

        var list = new StackPanel();
        // Windows without an executable path are dropped, and the rest are sorted by executable
        // name for scanning.
        var wins = Win.All(cfg, true).Select(Win.Describe).Where(i => i.Exe != "").OrderBy(i => i.ExeName).ToList();

        foreach (var info in wins)
        {
            var row = new Border { Padding = new Thickness(10, 7, 10, 7), CornerRadius = new CornerRadius(6), Background = Brushes.Transparent, Cursor = Cursors.Hand };
            row.Child = Kit.Stack(1,
                Kit.T(info.ExeName, 13, bold: true),
                Kit.T(info.Title == "" ? "(no title)" : info.Title, 12, Kit.Dim));
            row.MouseEnter += (_, _) => row.Background = Kit.Panel2;
            row.MouseLeave += (_, _) => row.Background = Brushes.Transparent;
            // Each row captures its own info, so the click returns that window even after the list
            // is rebuilt.
            row.MouseLeftButtonUp += (_, _) => { picked = info; w.Close(); };
            list.Children.Add(row);
        }

        // Keeps the dialog from opening with an empty body when nothing can be picked.
        if (list.Children.Count == 0) list.Children.Add(Kit.T("No app windows are open.", 13, Kit.Dim));

        var body = new ScrollViewer { MaxHeight = 420, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = list };
        w = Dialog(title, Kit.Stack(12, Kit.T("Choose a window", 15, bold: true), body, Kit.Across(0, Ghost("Cancel", () => w.Close()))), 520);
        w.ShowDialog();
        return picked;
    }

    /// <summary>Makes a window click-through and keeps it off the taskbar and out of the Alt+Tab switcher.</summary>
    public static nint PassThrough(Window w)
    {
        var h = new System.Windows.Interop.WindowInteropHelper(w).EnsureHandle();
        // Transparent, tool window, no-activate and layered extended styles.
        var ex = Native.ExStyle(h) | 0x20L | Native.WS_EX_TOOLWINDOW | Native.WS_EX_NOACTIVATE | 0x80000L;
        // Index -20 selects the extended style.
        Native.SetWindowLongPtr(h, -20, (nint)ex);
        return h;
    }
}
