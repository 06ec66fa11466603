using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>
/// A small, temporary window used to show short messages. It never takes focus or intercepts the mouse, and it sits a fixed
/// distance above the bottom of the work area of the monitor where the cursor is, so it can be read without moving away
/// from what you are doing.
/// </summary>
public sealed class Osd : Window
{
    private readonly TextBlock _text = new() { FontSize = 14, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, MaxWidth = 620 };
    private readonly System.Windows.Threading.DispatcherTimer _timer = new();
    private nint _hwnd;

    public Osd()
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        ShowActivated = false;
        Topmost = true;
        Focusable = false;
        IsHitTestVisible = false;
        ResizeMode = ResizeMode.NoResize;
        SizeToContent = SizeToContent.WidthAndHeight;
        Left = Top = -30000;
        FontFamily = new FontFamily("Segoe UI");

        Content = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(235, 22, 26, 34)),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(22, 12, 22, 12),
            Child = _text,
            BorderBrush = Kit.Accent,
            BorderThickness = new Thickness(1),
        };

        // One-shot: the timer stops itself so the message hides once and does not repeat.
        _timer.Tick += (_, _) => { _timer.Stop(); Hide(); };
    }

    public void Say(string message)
    {
        // Style is applied once, on the first message, and the handle is kept.
        if (_hwnd == 0) _hwnd = Ux.PassThrough(this);
        _text.Text = message;
        if (!IsVisible) Show();
        // Layout is forced so the window rect reflects the new text size before centring.
        UpdateLayout();

        // Work out, in physical pixels, where to put it this time, because the monitor and its size can differ between calls:
        // centred horizontally, and 56 scaled pixels above the bottom of that monitor's work area.
        Native.GetCursorPos(out var cursor);
        var m = Monitors.At(cursor.X, cursor.Y);
        Native.GetWindowRect(_hwnd, out var size);
        // The second pass re-reads the size after the move, because moving to a monitor with
        // another DPI can resize the window.
        for (int attempt = 0; attempt < 2; attempt++)
        {
            Native.SetWindowPos(_hwnd, Native.HWND_TOPMOST, m.Work.Cx - size.W / 2, m.Work.B - size.H - m.Px(56), 0, 0, Native.SWP_NOSIZE | Native.SWP_NOACTIVATE);
            Native.GetWindowRect(_hwnd, out size);
        }

        _timer.Stop();
        // Longer messages stay longer: 20 characters give 2500 ms; the time is kept between 2 and
        // 9 seconds.
        _timer.Interval = TimeSpan.FromMilliseconds(Math.Clamp(1600 + message.Length * 45, 2000, 9000));
        _timer.Start();
    }
}
