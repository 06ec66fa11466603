using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Trellis.Core;
using Rect = Trellis.Core.Rect;

namespace Trellis.Ui;

/// <summary>
/// Renders the zone layout while a window is being dragged. It covers the whole monitor work area and never takes focus or
/// receives mouse events, so the drag underneath carries on untouched. The tiles are laid out in physical pixels and scaled
/// by the window's DPI, so their on-screen size is exact even on a monitor with a different DPI.
/// </summary>
public sealed class ZoneOverlay : Window
{
    private readonly Canvas _canvas = new();
    private readonly ScaleTransform _scale = new(1, 1);
    private readonly List<Border> _tiles = new();
    private nint _hwnd;
    private string _shownFor = "";
    private Rect[] _rects = Array.Empty<Rect>();

    public ZoneOverlay()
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
        // Starts far off screen so the first Show does not flash at a default spot before
        // SetWindowPos moves it.
        Left = Top = -30000;
        Width = Height = 64;
        // The canvas is scaled by 96/DPI, so child sizes written in physical pixels land exactly.
        // At 144 DPI the scale is 0.667 and a 300-pixel tile draws as 300 physical pixels.
        _canvas.RenderTransform = _scale;
        Content = _canvas;
    }

    /// <summary>Makes the window handle and the click-through style exist, so the next show is instant.</summary>
    private void Warm()
    {
        if (_hwnd == 0) _hwnd = Ux.PassThrough(this);
    }

    /// <summary>
    /// Forces WPF to build the rendering pipeline by showing the layout once while fully transparent, then hides it again
    /// when the application is idle. Without this the first real zone display is held until the pipeline is built, and the
    /// user sees nothing while dragging.
    /// </summary>
    public void Rehearse(Mon m, Rect[] rects)
    {
        Opacity = 0;
        Show(m, rects, new List<int>());
        UpdateLayout();
        Dispatcher.BeginInvoke(() =>
        {
            HideNow();
            Opacity = 1;
        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    public void Show(Mon m, Rect[] rects, List<int> hot)
    {
        Warm();
        // The key includes monitor, work area and DPI, so moving to another monitor or changing
        // its scale forces a rebuild even when the rects match.
        var monKey = m.Key + m.Work.ToString() + m.Dpi;
        var sameLayout = monKey == _shownFor && rects.SequenceEqual(_rects);

        // Showing before positioning ensures the handle is live for SetWindowPos and
        // GetDpiForWindow.
        if (!IsVisible) Show();
        if (!sameLayout)
        {
            _shownFor = monKey;
            _rects = rects;

            // Position first; reading the window's reported DPI afterwards keeps the scale honest even on a scaled monitor.
            for (int attempt = 0; attempt < 2; attempt++)
                Native.SetWindowPos(_hwnd, Native.HWND_TOPMOST, m.Work.L, m.Work.T, m.Work.W, m.Work.H, Native.SWP_NOACTIVATE);
            // The DPI reported for the window is used once it has moved, because WPF may rescale
            // on crossing monitors; zero falls back to the monitor's value.
            var reported = Native.GetDpiForWindow(_hwnd);
            var dpi = reported > 0 ? reported : (double)m.Dpi;
            _scale.ScaleX = _scale.ScaleY = 96d / dpi;

            _canvas.Children.Clear();
            _tiles.Clear();
            for (int i = 0; i < rects.Length; i++)
            {
                var r = rects[i];
                var tile = new Border
                {
                    Width = r.W, Height = r.H,
                    CornerRadius = new CornerRadius(10 * m.Scale),
                    BorderThickness = new Thickness(2 * m.Scale),
                    BorderBrush = Kit.Accent,
                    Child = new TextBlock
                    {
                        Text = (i + 1).ToString(),
                        FontSize = Math.Min(64 * m.Scale, Math.Min((double)r.W, r.H) * 0.40),
                        FontWeight = FontWeights.SemiBold,
                        Foreground = Brushes.White,
                        Opacity = 0.9,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                };
                // Rects are in screen coordinates; subtracting the work-area origin makes them
                // relative to the overlay's top-left.
                Canvas.SetLeft(tile, r.L - m.Work.L);
                Canvas.SetTop(tile, r.T - m.Work.T);
                _canvas.Children.Add(tile);
                _tiles.Add(tile);
            }
        }

        // Highlights are refreshed on every call even when the layout is unchanged, so only hot
        // indices are bright.
        for (int i = 0; i < _tiles.Count; i++)
            _tiles[i].Background = Kit.Alpha(Kit.Accent, hot.Contains(i) ? (byte)150 : (byte)46);
    }

    public void HideNow()
    {
        if (IsVisible) Hide();
    }
}
