/*
 * Draws each zone of a layout as a rounded box on a canvas scaled so that layout units from 0 to F
 * fill the control, and turns mouse presses and drags into in-place edits of the zones' X, Y, W
 * and H. A press goes through Press, which uses EdgeAt to choose between two modes: grabbing an
 * edge, or moving the zone under the pointer. When grabbing an edge without Ctrl, every other edge
 * at the same coordinate is grabbed too. DragTo applies snapped coordinates, and Release clears
 * the drag state. Both drag modes share Snap, which rounds to the Step grid unless another zone's
 * edge is nearer. Split, Add, Delete and Renumber change the zone list directly and, when they
 * change something, redraw and raise Edited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Trellis.Core;
using Brushes = System.Windows.Media.Brushes;

namespace Trellis.Ui;

/// <summary>
/// Draws a <see cref="ZoneLayout"/> and lets you edit it by dragging. Edges snap to a 50 grid and to
/// each other, so you can line things up by eye or by magnet. Zones are edited directly in the
/// layout's own coordinates.
/// </summary>
public sealed class ZoneEditor : Border
{
    /// <summary>
    /// F is the layout's full extent in its own units; Sx and Sy divide the canvas size by it, so a
    /// layout coordinate c lands at c * Sx pixels.
    /// </summary>
    private const int F = ZoneLayout.Full;
    /// <summary>
    /// Smallest width or height, in layout units, that an edge drag may leave a zone; Split refuses
    /// zones under twice this.
    /// </summary>
    private const int MinSize = 400;
    private const int Step = 50;

    private readonly Canvas _canvas = new() { ClipToBounds = true };
    private ZoneLayout _layout = new();
    /// <summary>
    /// Width-to-height ratio the control keeps; Load replaces it.
    /// </summary>
    private double _aspect = 1.6;
    /// <summary>
    /// -1 means no zone is selected.
    /// </summary>
    private int _selected = -1;

    // The edges being dragged: one when Ctrl is held, otherwise the whole group sharing that seam.
    private List<(int Zone, char Side)>? _edges;
    /// <summary>
    /// Index of the zone being moved by its body, or -1 when no body move is under way.
    /// </summary>
    private int _moving = -1;
    /// <summary>
    /// Press point in canvas pixels; body moves are measured from here.
    /// </summary>
    private Point _down;
    /// <summary>
    /// Copy of the pressed zone as it was at the press, so each move step starts from the original
    /// position instead of adding to earlier steps.
    /// </summary>
    private Zone? _downZone;
    private bool _dragging;

    /// <summary>A zone was picked, dragged, resized etc. — so the caller can resync its fields.</summary>
    public event Action? Edited;

    public int Selected => _selected;

    public ZoneEditor()
    {
        Background = Kit.Panel2;
        CornerRadius = new CornerRadius(8);
        BorderBrush = Kit.Line;
        BorderThickness = new Thickness(1);
        Child = _canvas;
        _canvas.Background = Brushes.Transparent;
        // Height follows width through the aspect, e.g. width 800 at 1.6 gives height 500; the
        // WidthChanged check stops the handler from reacting to its own Height change.
        SizeChanged += (_, e) => { if (e.WidthChanged) { Height = Math.Round(ActualWidth / _aspect); Draw(); } };
        _canvas.SizeChanged += (_, _) => Draw();
        // Capturing the mouse keeps move and up events arriving while the pointer is outside the
        // canvas mid-drag.
        _canvas.MouseLeftButtonDown += (_, e) => { Press(e.GetPosition(_canvas), Keyboard.Modifiers.HasFlag(ModifierKeys.Control)); _canvas.CaptureMouse(); };
        _canvas.MouseMove += (_, e) =>
        {
            var p = e.GetPosition(_canvas);
            if (e.LeftButton == MouseButtonState.Pressed) DragTo(p);
            else _canvas.Cursor = EdgeAt(p) is { Side: 'L' or 'R' } ? Cursors.SizeWE
                                : EdgeAt(p) is { } ? Cursors.SizeNS : Cursors.Arrow;
        };
        _canvas.MouseLeftButtonUp += (_, _) => { _canvas.ReleaseMouseCapture(); Release(); };
        Kit.ThemeChanged += Draw;
    }

    public void Load(ZoneLayout layout, double aspect)
    {
        _layout = layout;
        _aspect = aspect;
        // Keeps the previous selection index but clamps it into the new list, e.g. 5 with three
        // zones becomes 2; an empty layout gives -1.
        _selected = layout.Zones.Count > 0 ? Math.Min(Math.Max(_selected, 0), layout.Zones.Count - 1) : -1;
        if (ActualWidth > 0) Height = Math.Round(ActualWidth / _aspect);
        Draw();
    }

    private double Sx => _canvas.ActualWidth / F;
    private double Sy => _canvas.ActualHeight / F;

    private void Draw()
    {
        _canvas.Children.Clear();
        // Children were already cleared, so a canvas this narrow shows nothing.
        if (_canvas.ActualWidth < 10) return;
        for (var i = 0; i < _layout.Zones.Count; i++)
        {
            var z = _layout.Zones[i];
            var sel = i == _selected;
            // Each box is inset 2 px on every side so neighbours show a gap, and is not
            // hit-testable so mouse events reach the canvas.
            var zone = new Border
            {
                Width = Math.Max(2, z.W * Sx - 4), Height = Math.Max(2, z.H * Sy - 4),
                Background = Kit.Alpha(Kit.Accent, (byte)(sel ? 110 : 38)),
                BorderBrush = Kit.Accent, BorderThickness = new Thickness(sel ? 2 : 1),
                CornerRadius = new CornerRadius(6), IsHitTestVisible = false,
                Child = new TextBlock { Text = (i + 1).ToString(), FontSize = 22, FontWeight = FontWeights.SemiBold,
                    Foreground = Kit.Fg, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
            };
            Canvas.SetLeft(zone, z.X * Sx + 2);
            Canvas.SetTop(zone, z.Y * Sy + 2);
            _canvas.Children.Add(zone);
        }
    }

    private int ZoneAt(Point p)
    {
        // Searching from the end means the later zone, drawn on top, wins where zones overlap.
        for (var i = _layout.Zones.Count - 1; i >= 0; i--)
        {
            var z = _layout.Zones[i];
            if (p.X >= z.X * Sx && p.X < z.Right * Sx && p.Y >= z.Y * Sy && p.Y < z.Bottom * Sy) return i;
        }
        return -1;
    }

    /// <summary>
    /// Which edge of which zone is near this point. A point well inside a zone has none. The selected
    /// zone's edges are tried first. An edge only counts where the pointer lies along its span, which
    /// keeps a horizontal edge and a vertical one distinct; the screen's outer border is never an edge.
    /// </summary>
    private (int Zone, char Side)? EdgeAt(Point p)
    {
        // Tolerance in pixels, not layout units.
        const int tol = 6;
        var at = ZoneAt(p);
        // A point more than tol inside the topmost zone under it has no edge, even if another
        // zone's edge passes there.
        if (at >= 0)
        {
            var z = _layout.Zones[at];
            if (p.X > z.X * Sx + tol && p.X < z.Right * Sx - tol && p.Y > z.Y * Sy + tol && p.Y < z.Bottom * Sy - tol)
                return null;
        }
        // The selected zone comes first, so where two zones' edges coincide the selected one is
        // returned.
        foreach (var i in Enumerable.Range(0, _layout.Zones.Count).OrderBy(i => i == _selected ? 0 : 1))
        {
            var z = _layout.Zones[i];
            var band = p.Y >= z.Y * Sy - tol && p.Y <= z.Bottom * Sy + tol;
            var along = p.X >= z.X * Sx - tol && p.X <= z.Right * Sx + tol;
            // The z.X > 0 test, like the < F and > 0 tests below, keeps the outer border from
            // counting as an edge.
            if (band && Math.Abs(p.X - z.X * Sx) <= tol && z.X > 0) return (i, 'L');
            if (band && Math.Abs(p.X - z.Right * Sx) <= tol && z.Right < F) return (i, 'R');
            if (along && Math.Abs(p.Y - z.Y * Sy) <= tol && z.Y > 0) return (i, 'T');
            if (along && Math.Abs(p.Y - z.Bottom * Sy) <= tol && z.Bottom < F) return (i, 'B');
        }
        return null;
    }

    private static int Coord(Zone z, char side) => side switch { 'L' => z.X, 'R' => z.Right, 'T' => z.Y, _ => z.Bottom };

    /// <summary>Ends the current drag; call on mouse-up.</summary>
    public void Release() { _edges = null; _moving = -1; _dragging = false; }

    /// <summary>
    /// alone is true when Ctrl is held; then only the one edge under the pointer is grabbed.
    /// </summary>
    public void Press(Point p, bool alone)
    {
        _down = p;
        _dragging = false;
        if (EdgeAt(p) is { } edge)
        {
            var coord = Coord(_layout.Zones[edge.Zone], edge.Side);
            var vertical = edge.Side is 'L' or 'R';
            // The group takes every other zone's edge on the same axis at exactly the same
            // coordinate, e.g. grabbing a right edge at 5000 also grabs a left edge starting at
            // 5000, so a shared seam moves as one.
            _edges = [edge];
            if (!alone)
                for (var i = 0; i < _layout.Zones.Count; i++)
                    if (i != edge.Zone)
                    {
                        var z = _layout.Zones[i];
                        foreach (var side in vertical ? "LR" : "TB")
                            if (Coord(z, side) == coord) _edges.Add((i, side));
                    }
            _selected = edge.Zone;
        }
        else
        {
            // Select the zone under the press and remember where it was, ready to move it.
            _selected = ZoneAt(p);
            _moving = _selected;
            _downZone = _selected >= 0 ? _layout.Zones[_selected].Clone() : null;
        }
        Draw();
        Edited?.Invoke();
    }

    public void DragTo(Point p)
    {
        if (_edges is { } edges)
        {
            // Snap to the 50 grid or onto an edge of a zone not being dragged, then keep every
            // dragged zone at least MinSize across.
            var vertical = edges[0].Side is 'L' or 'R';
            // The dragged zones are excluded from snapping so a seam cannot snap onto itself.
            var coord = Snap((int)Math.Round(vertical ? p.X / Sx : p.Y / Sy), vertical,
                edges.Select(e => e.Zone).ToHashSet());
            // Each dragged edge applies its MinSize limit to coord in turn, e.g. an R edge of a
            // zone at X=1000 dragged to 1200 is pushed out to 1400.
            foreach (var (i, side) in edges)
            {
                var z = _layout.Zones[i];
                coord = side switch { 'L' => Math.Min(coord, z.Right - MinSize), 'R' => Math.Max(coord, z.X + MinSize),
                    'T' => Math.Min(coord, z.Bottom - MinSize), _ => Math.Max(coord, z.Y + MinSize) };
            }
            coord = Math.Clamp(coord, 0, F);
            foreach (var (i, side) in edges)
            {
                var z = _layout.Zones[i];
                switch (side)
                {
                    // W is computed from the old Right before X changes, so the right side stays
                    // put.
                    case 'L': z.W = z.Right - coord; z.X = coord; break;
                    case 'R': z.W = coord - z.X; break;
                    case 'T': z.H = z.Bottom - coord; z.Y = coord; break;
                    default: z.H = coord - z.Y; break;
                }
            }
            Draw();
            Edited?.Invoke();
        }
        else if (_moving >= 0 && _downZone is { } src)
        {
            // A press that never moved is a click, not a drag: it must not move anything.
            if (!_dragging && Math.Abs(p.X - _down.X) + Math.Abs(p.Y - _down.Y) < 5) return;
            _dragging = true;
            var z = _layout.Zones[_moving];
            var except = new HashSet<int> { _moving };
            // The pointer offset is converted to layout units and added to the pressed position;
            // the zone's X and Y snap against other zones' edges.
            var x = Snap(src.X + (int)Math.Round((p.X - _down.X) / Sx), true, except);
            var y = Snap(src.Y + (int)Math.Round((p.Y - _down.Y) / Sy), false, except);
            // Clamping by W and H keeps the whole zone inside 0..F.
            z.X = Math.Clamp(x, 0, F - z.W);
            z.Y = Math.Clamp(y, 0, F - z.H);
            Draw();
            Edited?.Invoke();
        }
    }

    private int Snap(int v, bool vertical, HashSet<int> except)
    {
        // Starts at the nearest grid line, e.g. 1234 becomes 1250; any other zone edge closer than
        // the current gap wins, so with an edge at 1300 (66 away) the result is 1300.
        var best = (int)Math.Round(v / (double)Step) * Step;
        // Only edges within 89 units can beat the grid.
        var gap = 90;
        for (var i = 0; i < _layout.Zones.Count; i++)
        {
            if (except.Contains(i)) continue;
            var z = _layout.Zones[i];
            foreach (var c in vertical ? new[] { z.X, z.Right } : new[] { z.Y, z.Bottom })
                if (Math.Abs(c - v) < gap) { gap = Math.Abs(c - v); best = c; }
        }
        return best;
    }

    public void Split(bool sideBySide)
    {
        if (_selected < 0) return;
        var z = _layout.Zones[_selected];
        if ((sideBySide ? z.W : z.H) < MinSize * 2) return;
        Zone second;
        if (sideBySide)
        {
            // The half is rounded down to the grid, e.g. W=1030 gives 515 then 500, and the new
            // zone gets the remaining 530.
            var half = z.W / 2 / Step * Step;
            second = new Zone(z.X + half, z.Y, z.W - half, z.H);
            z.W = half;
        }
        else
        {
            var half = z.H / 2 / Step * Step;
            second = new Zone(z.X, z.Y + half, z.W, z.H - half);
            z.H = half;
        }
        // The new half goes right after the original, which keeps the selection.
        _layout.Zones.Insert(_selected + 1, second);
        Draw();
        Edited?.Invoke();
    }

    public void Add()
    {
        // A fixed rectangle in layout units, which becomes the selection.
        _layout.Zones.Add(new Zone(2500, 2000, 5000, 6000));
        _selected = _layout.Zones.Count - 1;
        Draw();
        Edited?.Invoke();
    }

    public void Delete()
    {
        // The last remaining zone cannot be deleted.
        if (_selected < 0 || _layout.Zones.Count <= 1) return;
        _layout.Zones.RemoveAt(_selected);
        // The selection moves to the zone that took the removed one's place, or to the new last
        // zone.
        _selected = Math.Min(_selected, _layout.Zones.Count - 1);
        Draw();
        Edited?.Invoke();
    }

    public void Renumber()
    {
        var sel = _selected >= 0 ? _layout.Zones[_selected] : null;
        // Orders zones top to bottom, then left to right, and looks the previously selected zone
        // up again so the selection follows it.
        _layout.Zones = _layout.Zones.OrderBy(z => z.Y).ThenBy(z => z.X).ToList();
        _selected = sel is null ? -1 : _layout.Zones.IndexOf(sel);
        Draw();
        Edited?.Invoke();
    }
}
