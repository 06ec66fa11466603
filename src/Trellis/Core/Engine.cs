using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Trellis.Core;

/// <summary>
/// The engine watches windows, keeps a layout of zones on every display,
/// and places windows. It does not know it is drawing on a desktop: it hands
/// rectangles back to whichever window does the drawing.
/// </summary>
public sealed class Engine
{
    public readonly Db Db;

    public Settings Cfg => Db.Settings;

    public event Action? Changed;

    /// <summary>Show the zone preview on this display, highlighting these zones.</summary>
    public Action<Mon, Rect[], List<int>>? ShowZones;

    /// <summary>Hide the zone preview.</summary>
    public Action? HideZones;

    /// <summary>A short, quiet message; the shell shows it clear of any zone.</summary>
    public Action<string>? Say;

    /// <summary>Ask the shell to show the workspace picker.</summary>
    public Action? PickWorkspace;

    /// <summary>Open the layout editor.</summary>
    public Action? OpenEditor;

    /// <summary>Ask the shell for a name, then save the open windows as a workspace.</summary>
    public Action? AskSaveWorkspace;

    /// <summary>Ask the shell to quit.</summary>
    public Action? QuitRequested;

    public bool Running { get; private set; }

    /// <summary>Are we allowed to do anything? False without a licence.</summary>
    public Func<bool> Allowed = () => false;

    // Windows Trellis put somewhere, and where we put them. hwnd -> rect.
    public sealed class Snap
    {
        public long LayoutId;
        public Rect Rect;
        public Rect? Before; // remembered for "put it back"
        public string Monitor = "";
        public List<int> Zones = new();
    }

    private Dictionary<IntPtr, Snap> _snaps = new();
    private readonly Dictionary<IntPtr, Rect> _before = new(); // remembered, even once un-snapped
    private readonly Dictionary<string, long> _assigned = new(); // profile|monitor -> layout

    private List<ZoneLayout>? _layouts;
    private readonly Dispatcher _ui = Dispatcher.CurrentDispatcher;

    public Engine(Db db)
    {
        Db = db;
    }

    /// <summary>Run something once, a little later, on the UI thread - only while running.</summary>
    private void Later(int ms, Action action)
    {
        var t = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
        // Each call makes its own timer. The action runs at most once and is dropped if Trellis
        // stopped in the meantime.
        t.Tick += (_, _) =>
        {
            t.Stop();
            try
            {
                if (Running) { action(); }
            }
            catch (Exception ex) { Log.Write("Later: " + ex); }
        };
        t.Start();
    }

    public void RaiseChanged() => Changed?.Invoke();

    /// <summary>
    /// Layouts are loaded once and cached until LayoutsChanged clears them.
    /// </summary>
    public List<ZoneLayout> Layouts => _layouts ??= Db.Layouts();

    public void LayoutsChanged()
    {
        _layouts = null;
        // Layout ids may have changed, so cached assignments are dropped with the layout list.
        _assigned.Clear();
        Changed?.Invoke();
    }

    public ZoneLayout LayoutOf(Mon m)
    {
        // The cache key combines the display profile and the display, so one display can use
        // different layouts under different profiles.
        var key = Monitors.ProfileKey + "|" + m.Key;
        if (!_assigned.TryGetValue(key, out var id))
        {
            // Normally a display belongs to one profile of displays. Keep one
            // fallback: if this display has no layout in this profile yet,
            // still give it the layout it had elsewhere.
            id = Db.Assigned(Monitors.ProfileKey, m.Key) ?? Db.AssignedAnywhere(m.Key) ?? 0;
            _assigned[key] = id;
        }
        return Layouts.FirstOrDefault(l => l.Id == id)
               ?? Layouts.FirstOrDefault()
               ?? new ZoneLayout { Name = "Whole screen", Zones = new() { new(0, 0, ZoneLayout.Full, ZoneLayout.Full) } };
    }

    public Rect[] RectsOf(Mon m) => ZoneMath.Rects(LayoutOf(m), m);
    #region Lifecycle

    public void Apply()
    {
        // Allowed is read once, so the licence state and the log message agree within this call.
        var allowed = Allowed();
        var run = allowed && !Cfg.Paused;
        if (run && !Running)
        {
            Running = true;
            Monitors.Refresh();
            // The order matters. Displays are refreshed before the profile is recorded and before
            // hooks or memory read the displays.
            EnsureProfile();
            StartHooks();
            StartMemory();
            Log.Write($"Trellis is active: {HookCount} event hooks.");
        }
        else if (!run && Running)
        {
            Running = false;
            // The drag is ended unfinished before the hooks go, so a half-done drag neither snaps
            // nor leaves its preview up.
            EndDrag(false);
            StopHooks();
            StopMemory();
            // Workspace launches still waiting are dropped, so windows opening after a pause are
            // not placed.
            _pending.Clear();
            HideZones?.Invoke();
            Log.Write(allowed ? "Trellis is paused: event hooks removed." : "Trellis is locked: event hooks removed.");
        }
        // Runs in every case: when paused only the pause shortcut stays, and without a licence all
        // shortcuts are released.
        RegisterHotkeys(allowed, run);
        Changed?.Invoke();
    }

    public void SetPaused(bool paused)
    {
        if (!Allowed()) { return; }
        Db.Change(c => c.Paused = paused);
        Apply();
        Say?.Invoke(paused ? "Trellis paused" : "Trellis resumed");
    }
    #endregion

    #region Layout placement

    /// <summary>Move the layout a display uses, and reflow the windows sitting on it.</summary>
    public void SetLayout(Mon m, long layoutId, bool reflow = true)
    {
        if (!Allowed()) { return; }
        Db.Assign(Monitors.ProfileKey, m.Key, layoutId);
        // The cache of assignments is cleared, so the next LayoutOf reads the new choice back from
        // the database.
        _assigned.Clear();
        if (reflow && Running)
        {
            var rects = RectsOf(m);
            foreach (var (hwnd, s) in _snaps.ToList())
            {
                // A snap is kept only if every one of its zone indexes still exists in the new
                // layout. Example: a window in zone 5 loses its snap when switching to a 4-zone
                // layout.
                if (s.Monitor != m.Key || !SnapValid(hwnd)) { continue; }
                // Do not squeeze a surviving window into a rebuilt layout. If the old
                // zones no longer exist, let the user choose the window again.
                if (s.Zones.All(z => z < rects.Length)) { SnapTo(hwnd, m, s.Zones); }
                else { _snaps.Remove(hwnd); }
            }
        }
        Changed?.Invoke();
    }

    /// <summary>Record the current display pattern, and give each of its displays a layout.</summary>
    private void EnsureProfile()
    {
        // A pretended machine (--pretend) is not a real display pattern and
        // must not be saved as one.
        if (Monitors.Pretend != null) { return; }
        var key = Monitors.ProfileKey;
        var existing = Db.Profiles().FirstOrDefault(p => p.Key == key);
        // The saved profile keeps any name already given to it. Only the summary and the last-seen
        // time change.
        Db.Save(new DisplayProfile
        {
            Key = key, Name = existing?.Name ?? "",
            Summary = Monitors.ProfileSummary, LastSeen = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        });
        foreach (var m in Monitors.All)
        {
            // Displays that already have a layout in this profile keep it. New displays get what
            // LayoutOf resolves, which includes the layout the display had under another profile.
            if (Db.Assigned(key, m.Key) != null) { continue; }
            Db.Assign(key, m.Key, LayoutOf(m).Id);
        }

        _assigned.Clear();
    }
    #endregion

    #region Placing windows

    /// <summary>The snap a window still holds, if it has not left its zones since.</summary>
    public Snap? SnapOf(IntPtr hwnd) =>
        _snaps.TryGetValue(hwnd, out var s) && SnapValid(hwnd) ? s : null;

    /// <summary>
    /// Checking a snap also prunes it: a destroyed window, one moved off its rectangle, or one
    /// maximised loses its entry.
    /// </summary>
    private bool SnapValid(IntPtr hwnd)
    {
        if (!_snaps.TryGetValue(hwnd, out var s)) { return false; }
        if (!Native.IsWindow(hwnd)) { _snaps.Remove(hwnd); return false; }
        // A minimised window keeps its snap; one that moved or was maximised has left it.
        if (Native.IsIconic(hwnd)) { return true; }
        // Exact equality with the placed rectangle is required, so a one-pixel nudge by the user
        // ends the snap.
        if (Native.Visible(hwnd) == s.Rect && !Native.IsZoomed(hwnd)) { return true; }
        _snaps.Remove(hwnd);
        return false;
    }

    /// <summary>Place a window and remember the zones. This is Trellis's own move.</summary>
    public Placed SnapTo(IntPtr hwnd, Mon m, List<int> zones)
    {
        var target = ZoneMath.Union(RectsOf(m), zones);
        // Before survives a chain of snaps, so put-back returns to the place held before the first
        // snap. A minimised window has no usable rectangle, so it records none.
        var before = SnapOf(hwnd)?.Before ?? (Native.IsIconic(hwnd) ? null : Native.Visible(hwnd));
        var result = Placer.Place(hwnd, target, m.Work);
        // The snap records the rectangle actually obtained, not the one asked for. SnapValid
        // compares against this, so a window that refused the exact size still counts as snapped.
        _snaps[hwnd] = new Snap { Monitor = m.Key, LayoutId = LayoutOf(m).Id, Zones = new(zones), Rect = result.Got, Before = before };
        Remember(hwnd);
        if (!result.Exact) { Log.Write($"Placed {Native.Title(hwnd)} at {result.Got} instead of {result.Asked}: {result.Note}"); }
        return result;
    }

    /// <summary>Move a window somewhere that is not a zone. The snap is forgotten.</summary>
    private Placed MoveTo(IntPtr hwnd, Rect target, Rect work)
    {
        // Same rule for Before as in SnapTo. Here it is kept in _before, because the snap itself
        // is removed.
        var before = SnapOf(hwnd)?.Before ?? Native.Visible(hwnd);
        _snaps.Remove(hwnd);
        var result = Placer.Place(hwnd, target, work);
        // _before outlives the snap, so put-back still works after a move that is not to a zone.
        _before[hwnd] = before;
        Remember(hwnd);
        return result;
    }

    private string Refuse(IntPtr hwnd, Why why)
    {
        if (why == Why.Elevated)
        {
            const string message = "Windows does not let Trellis move this window: its app runs as administrator. Settings has a \"Run Trellis as administrator\" option.";
            Say?.Invoke(message);
            return message;
        }
        return why switch
        {
            Why.FullScreen => "left alone: full screen",
            Why.Excluded => "left alone: on the exclusion list",
            Why.NotListed => "left alone: not in the test list",
            Why.NotAWindow => "no window",
            _ => "left alone: not an ordinary app window",
        };
    }
    #endregion

    #region Actions

    public string Do(Act a, IntPtr hwnd = default)
    {
        if (!Allowed())
        {
            // Without a licence, drop any hooks and shortcuts still held.
            if (Running || HotkeysHeld > 0) { Apply(); }
            return "refused: no licence";
        }
        switch (a)
        {
            // This case and the ones below run even while paused. Pause in particular must, or
            // Trellis could not be resumed.
            case Act.Pause: SetPaused(!Cfg.Paused); return Cfg.Paused ? "paused" : "resumed";
            case Act.OpenEditor: OpenEditor?.Invoke(); return "ok";
            case Act.WorkspacePicker: if (Running) { PickWorkspace?.Invoke(); } return "ok";
            case Act.SaveWorkspace: if (Running) { AskSaveWorkspace?.Invoke(); } return "ok";
        }
        if (!Running) { return "paused"; }

        Monitors.Refresh();
        if (hwnd == IntPtr.Zero) { hwnd = Native.GetForegroundWindow(); }

        // Layout actions do not need a window.
        if (a is >= Act.Layout1 and <= Act.Layout4 or Act.NextLayout)
        {
            Native.GetCursorPos(out var cp);
            // Any window action should act on the display that window is actually
            // on, not on whichever display the mouse last touched.
            var mon = hwnd != IntPtr.Zero && Win.Check(hwnd, Cfg) == Why.Ok
                ? Monitors.Of(hwnd)
                : Monitors.At(cp.X, cp.Y);
            var all = Layouts;
            var index = a == Act.NextLayout
                ? (all.FindIndex(l => l.Id == LayoutOf(mon).Id) + 1) % all.Count
                : a - Act.Layout1;
            if (index >= all.Count) { return "no such layout"; }
            SetLayout(mon, all[index].Id);
            Say?.Invoke($"{all[index].Name}  ·  display {mon.Index}");
            return $"layout {all[index].Name}";
        }

        var check = Win.Check(hwnd, Cfg);
        if (check != Why.Ok) { return Refuse(hwnd, check); }

        var m = Monitors.Of(hwnd);
        var rects = RectsOf(m);
        var snap = SnapOf(hwnd);
        var now = Native.Visible(hwnd);

        switch (a)
        {
            case Act.NextZone:
            case Act.PrevZone:
            {
                // From a single zone, next and previous step through the layout;
                // otherwise the window goes to its nearest zone.
                int to = snap is { Zones.Count: 1 } && snap.Monitor == m.Key
                    ? (snap.Zones[0] + (a == Act.NextZone ? 1 : rects.Length - 1)) % rects.Length
                    : Math.Max(0, ZoneMath.Nearest(rects, now));
                return Report(SnapTo(hwnd, m, new() { to }), $"zone {to + 1}");
            }

            // Act.Zone1..Zone9 sort before every later case, so this catches the zone actions. Act
            // - Zone1 gives the zero-based zone.
            case <= Act.Zone9:
            {
                var z = a - Act.Zone1;
                if (z >= rects.Length) { return $"this layout has {rects.Length} zones"; }
                return Report(SnapTo(hwnd, m, new() { z }), $"zone {z + 1}");
            }

            case Act.FillZone:
            {
                int near = Math.Max(0, ZoneMath.Nearest(rects, now));
                return Report(SnapTo(hwnd, m, new() { near }), $"zone {near + 1}");
            }

            case Act.GrowLeft: case Act.GrowRight: case Act.GrowUp: case Act.GrowDown:
            {
                // A window already snapped on this display grows from all of its zones. Otherwise
                // it grows from its nearest zone.
                var zones = snap is { Monitor: var mk } && mk == m.Key
                    ? snap.Zones.ToList()
                    : new() { Math.Max(0, ZoneMath.Nearest(rects, now)) };
                int dx = a == Act.GrowRight ? 1 : a == Act.GrowLeft ? -1 : 0;
                int dy = a == Act.GrowDown ? 1 : a == Act.GrowUp ? -1 : 0;
                var more = ZoneMath.Grow(rects, zones, dx, dy);
                // The zones are kept sorted so the report reads in order, for example zones 1+2.
                zones.AddRange(more); zones.Sort();
                return Report(SnapTo(hwnd, m, zones), "zones " + string.Join("+", zones.Select(z => z + 1)));
            }

            case Act.NextMonitor:
            {
                var other = Monitors.Next(m);
                if (other.Key == m.Key) { return "only one monitor"; }
                var zoomed = Native.IsZoomed(hwnd);
                Placed got;
                var there = RectsOf(other);
                // Zone indexes carry over to the other display only if its layout has all of them.
                // Otherwise the window keeps its place relative to the work area.
                if (snap is { } s && s.Zones.All(z => z < there.Length))
                {
                    got = SnapTo(hwnd, other, s.Zones);
                }
                else
                {
                    got = MoveTo(hwnd, Placer.Relative(now, m.Work, other.Work), other.Work);
                }
                // A maximised window is placed while still maximised, then maximised again on the
                // new display.
                if (zoomed) { Native.ShowWindow(hwnd, Native.SW_MAXIMIZE); }
                return Report(got, $"display {other.Index}");
            }

            case Act.Centre:
            {
                // Centred in the work area. ClampInto then pulls a window larger than the display
                // back inside it.
                var r = Rect.Sized(m.Work.Cx - now.W / 2, m.Work.Cy - now.H / 2, now.W, now.H);
                return Report(MoveTo(hwnd, r.ClampInto(m.Work), m.Work), "centred");
            }

            case Act.NextSize:
            {
                var sizes = Cfg.Presets.Select(ParseSize).Where(s => s.Item1 > 0).ToList();
                if (sizes.Count == 0) { return "no sizes set"; }
                // If the current size matches no preset, i is -1, so the first preset is chosen.
                int i = sizes.FindIndex(s => s.Item1 == now.W && s.Item2 == now.H);
                var (w, h) = sizes[(i + 1) % sizes.Count];
                return Resize(hwnd, w, h);
            }

            case Act.AlwaysOnTop:
            {
                bool was = (Native.ExStyle(hwnd) & Native.WS_EX_TOPMOST) != 0;
                Native.SetWindowPos(hwnd, was ? Native.HWND_NOTOPMOST : Native.HWND_TOPMOST, 0, 0, 0, 0,
                    Native.SWP_NOMOVE | Native.SWP_NOSIZE | Native.SWP_NOACTIVATE);
                Say?.Invoke(was ? "Always on top: off" : "Always on top: on");
                return was ? "not on top" : "on top";
            }

            case Act.PutBack:
            {
                // A live snap's Before comes first. Otherwise the rectangle kept in _before after
                // a move or a lapsed snap is used.
                var back = snap?.Before ?? (_before.TryGetValue(hwnd, out var b) ? b : null);
                if (back is not { } r) { return "nothing to put back"; }
                _snaps.Remove(hwnd); _before.Remove(hwnd);
                // The window goes back onto the display its old rectangle is on, which may differ
                // from the display it is on now.
                var res = Placer.Place(hwnd, r, Monitors.Of(r).Work);
                Remember(hwnd);
                return Report(res, "put back");
            }
        }
        return "nothing done";
    }

    /// <summary>
    /// Change a window's size around its centre, kept inside the display. The command
    /// line's <c>size</c> command, and the next-size action.
    /// </summary>
    public string Resize(IntPtr hwnd, int w, int h)
    {
        if (!Allowed() || !Running) { return "refused"; }
        var why = Win.Check(hwnd, Cfg);
        if (why != Why.Ok) { return Refuse(hwnd, why); }
        var m = Monitors.Of(hwnd);
        var now = Native.Visible(hwnd);
        // Example: a window centred at 960,540 asked to be 1280×720 gets L=320, T=180, and is then
        // clamped into the work area.
        var r = Rect.Sized(now.Cx - w / 2, now.Cy - h / 2, w, h).ClampInto(m.Work);
        var res = MoveTo(hwnd, r, m.Work);
        Say?.Invoke(res.Got.W != w || res.Got.H != h
            ? $"{res.Got.W} × {res.Got.H}  (asked for {w} × {h}: {res.Note})"
            : $"{w} × {h}");
        return Report(res, $"{w}x{h}");
    }

    public static (int, int) ParseSize(string text)
    {
        // Both "×" and "x" are accepted, with spaces around the parts. Example: "1280 × 720" gives
        // (1280, 720). Sizes outside 100..16000 give (0,0), meaning invalid.
        var p = text.ToLowerInvariant().Replace('×', 'x').Split('x', StringSplitOptions.TrimEntries);
        return p.Length == 2 && int.TryParse(p[0], out int w) && int.TryParse(p[1], out int h)
               && w >= 100 && h >= 100 && w <= 16000 && h <= 16000
            ? (w, h)
            : (0, 0);
    }

    private static string Report(Placed p, string what) =>
        p.Exact ? $"{what} at {p.Got}" : $"{what} at {p.Got} (asked {p.Asked}: {p.Note})";
    #endregion

    #region Rules and new windows

    /// <summary>Where a rule or workspace item wants a window: a monitor, zones or a rectangle.</summary>
    public (Mon, Rect, List<int>) Resolve(Target t)
    {
        var m = Monitors.ByKey(t.Monitor) ?? Monitors.Primary;
        if (t.Zones.Count > 0)
        {
            var rects = RectsOf(m);
            var zones = t.Zones.Where(z => z >= 0 && z < rects.Length).ToList();
            // If every stored zone is out of range, one zone is still chosen: the first one,
            // lowered to the last zone that exists, or raised to the first when below zero.
            if (zones.Count == 0) { zones = new() { Math.Max(0, Math.Min(t.Zones[0], rects.Length - 1)) }; }
            return (m, ZoneMath.Union(rects, zones), zones);
        }
        if (t.Rect is { Length: 4 } rr)
        {
            var r = Rect.Sized(rr[0], rr[1], rr[2], rr[3]);
            // A stored rectangle only counts if it is still on a monitor.
            if (Monitors.ByKey(t.Monitor) is not null && r.Intersect(m.Bounds).Area > r.Area / 2)
            {
                return (m, r, new());
            }
        }
        if (t.Frac is { Length: 4 } ff)
        {
            // Fractions of the work area are rounded. Example: 0.5 of a 1920-wide work area is
            // 960.
            return (m, Rect.Sized(
                m.Work.L + (int)Math.Round(ff[0] * m.Work.W), m.Work.T + (int)Math.Round(ff[1] * m.Work.H),
                (int)Math.Round(ff[2] * m.Work.W), (int)Math.Round(ff[3] * m.Work.H)), new());
        }
        // With no zones, rectangle or fractions, the window fills the work area.
        return (m, m.Work, new());
    }

    public Placed PlaceTarget(IntPtr hwnd, Target t)
    {
        var (m, r, zones) = Resolve(t);
        var got = zones.Count > 0 ? SnapTo(hwnd, m, zones) : MoveTo(hwnd, r, m.Work);
        if (t.Maximised) { Native.ShowWindow(hwnd, Native.SW_MAXIMIZE); }
        return got;
    }

    /// <summary>What a window is at, in the terms a rule or workspace item can use.</summary>
    public Target TargetOf(IntPtr hwnd)
    {
        var m = Monitors.Of(hwnd);
        var t = new Target { Monitor = m.Key, Maximised = Native.IsZoomed(hwnd) };
        var now = Native.Visible(hwnd);
        var snap = SnapOf(hwnd);
        // A snap on another display is not carried over. Its zone indexes refer to that display's
        // layout.
        if (snap is not null && snap.Monitor == m.Key) { t.Zones = new(snap.Zones); }
        else if (!t.Maximised)
        {
            // A window sitting exactly in a zone is stored by that zone;
            // otherwise the rectangle and fractions below are used.
            var zone = Array.FindIndex(RectsOf(m), r => r == now);
            if (zone >= 0) { t.Zones = new() { zone }; }
        }
        if (t.Zones.Count == 0)
        {
            t.Rect = new[] { now.L, now.T, now.W, now.H };
            // The fractions are relative to the work area and are used when the stored rectangle
            // no longer fits the current displays.
            t.Frac = new[] { (double)(now.L - m.Work.L) / m.Work.W, (double)(now.T - m.Work.T) / m.Work.H,
                             (double)now.W / m.Work.W, (double)now.H / m.Work.H };
        }
        return t;
    }
    #endregion

    #region Events

    public int HookCount => _hooks.Count + (_locationHook == 0 ? 0 : 1) + (_keyHook == 0 ? 0 : 1);
    private readonly List<IntPtr> _hooks = new();
    private readonly HashSet<IntPtr> _seen = new();
    private Native.WinEventProc? _proc;
    private nint _locationHook;

    private void StartHooks()
    {
        // The delegate is kept in a field because every hook, including the location hook set
        // later in WatchThread, calls back through it.
        _proc = OnEvent;
        void Hook(uint min, uint max)
            => _hooks.Add(Native.SetWinEventHook(min, max, 0, _proc,
                0, 0, Native.WINEVENT_OUTOFCONTEXT | Native.WINEVENT_SKIPOWNPROCESS));
        Hook(Native.EVENT_SYSTEM_FOREGROUND, Native.EVENT_SYSTEM_FOREGROUND);
        Hook(Native.EVENT_SYSTEM_MOVESIZESTART, Native.EVENT_SYSTEM_MOVESIZEEND);
        Hook(Native.EVENT_SYSTEM_MINIMIZEEND, Native.EVENT_SYSTEM_MINIMIZEEND);
        Hook(Native.EVENT_OBJECT_CREATE, Native.EVENT_OBJECT_CREATE);
        // A failed SetWinEventHook returns zero. Dropping those keeps HookCount and StopHooks to
        // real hooks only.
        _hooks.RemoveAll(h => h == IntPtr.Zero);
        _seen.Clear();
        // Windows already visible at start go into _seen, so the create hook never places a window
        // that existed before Trellis started.
        Native.EnumWindows((h, _) => { if (Native.IsWindowVisible(h)) { _seen.Add(h); } return true; }, 0);
        WatchThreadOf(Native.GetForegroundWindow());
    }

    private void StopHooks()
    {
        foreach (var h in _hooks) { Native.UnhookWinEvent(h); }
        _hooks.Clear();
        WatchThread(0);
        SetKeyHook(false);
        // The hooks are already removed at this point, so letting the delegate go no longer leaves
        // Windows calling a freed callback.
        _proc = null;
    }

    private void OnEvent(IntPtr hook, uint ev, IntPtr hwnd, int idObject, int idChild, uint thread, uint time)
    {
        // Only events about a top-level window object count. Caret, cursor and child objects
        // arrive with another idObject or a non-zero idChild.
        if (!Running || hwnd == IntPtr.Zero || idObject != Native.OBJID_WINDOW || idChild != 0) { return; }
        try
        {
            switch (ev)
            {
                case Native.EVENT_OBJECT_LOCATIONCHANGE:
                    // During a drag, location changes from other windows are ignored, and the
                    // dragged window's own moves are not recorded as remembered positions.
                    if (_drag is not null)
                    {
                        if (hwnd == _drag.Hwnd) { DragMoved(); }
                    }
                    else { Touch(hwnd); }
                    break;

                case Native.EVENT_SYSTEM_MOVESIZESTART:
                    BeginDrag(hwnd);
                    break;

                // A move-size end for any window other than the one being dragged is ignored, so a
                // stray end event cannot finish the drag.
                case Native.EVENT_SYSTEM_MOVESIZEEND when _drag?.Hwnd == hwnd:
                    EndDrag(true);
                    break;

                case Native.EVENT_SYSTEM_FOREGROUND:
                    // During a drag the location hook stays on the dragged window's thread.
                    if (_drag is null) { WatchThreadOf(hwnd); }
                    Touch(hwnd);
                    break;

                case Native.EVENT_SYSTEM_MINIMIZEEND:
                    Touch(hwnd);
                    break;

                case Native.EVENT_OBJECT_CREATE:
                    Appeared(hwnd);
                    break;
            }
        }
        catch (Exception ex) { Log.Write($"Event {ev:x}: {ex}"); }
    }
    #endregion

    #region Dragging into zones

    private sealed class Drag
    {
        public IntPtr Hwnd;
        public Rect Start;
        public Rect Last;
        public bool Resizing;
        public bool Moved;
        public bool Shown;
        public Mon? Mon;
        public Rect[] Rects = Array.Empty<Rect>();
        public List<int> Hot = new();
        /// <summary>Windows snapped against this one when the drag began: which window, which edge, and the gap.</summary>
        public List<(IntPtr Hwnd, char Edge, int Gap, Rect Rect)>? Linked;
        public long LinkedAt;
    }

    private Drag? _drag;
    private DispatcherTimer? _modifierTimer;
    private bool _modifierWas;

    // Drag performance, on the hot path: a location-change event per pixel of movement.
    // Counted here for the status command.
    public long DragEvents, DragTicks, DragWorstTicks, DragSlow;

    /// <summary>Is the key that shows the zones while dragging held down?</summary>
    private bool ModifierDown() => Cfg.DragModifier switch
    {
        "Always" => true,
        "Ctrl" => Native.KeyDown(Native.VK_CONTROL),
        "Alt" => Native.KeyDown(Native.VK_MENU),
        "Win" => Native.KeyDown(Native.VK_LWIN) || Native.KeyDown(Native.VK_RWIN),
        _ => Native.KeyDown(Native.VK_SHIFT),
    };

    private void BeginDrag(IntPtr hwnd)
    {
        // A new move-size start while a drag is still open ends the old drag unfinished: nothing
        // is snapped and its preview is hidden.
        EndDrag(false);
        if (!Allowed()) { Apply(); return; } // a window can still be dragging when the trial runs out
        Monitors.Refresh();
        if (Win.Check(hwnd, Cfg) != Why.Ok) { return; }
        var start = Native.Visible(hwnd);
        _drag = new Drag { Hwnd = hwnd, Start = start, Last = start };
        WatchThreadOf(hwnd);
        // The modifier is polled every 40 ms because a key pressed while the mouse is held still
        // raises no location event, so the preview would not appear until the next move.
        if (Cfg.DragModifier != "Always")
        {
            _modifierWas = ModifierDown();
            _modifierTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(40), DispatcherPriority.Input, (_, _) =>
            {
                // The timer is shared across drags and stops itself once no drag is left to report
                // to.
                if (_drag is null) { _modifierTimer!.Stop(); return; }
                var down = ModifierDown();
                if (down != _modifierWas) { _modifierWas = down; DragMoved(); }
            }, _ui);
            _modifierTimer.Start();
        }
        // Runs once right away, so holding the modifier before the drag starts shows the zones
        // without waiting for the first move.
        DragMoved();
    }

    /// <summary>The thread the location-change hook listens to.</summary>
    private uint _locationThread;

    /// <summary>
    /// Location changes are hooked for one thread at a time: the foreground window's,
    /// or the dragged window's.
    /// </summary>
    private void WatchThread(uint thread)
    {
        // Asking for the thread already watched does nothing, so the hook is not torn down and
        // reinstalled on every foreground event.
        if (thread == _locationThread) { return; }
        if (_locationHook != 0) { Native.UnhookWinEvent(_locationHook); }
        _locationHook = 0; _locationThread = thread;
        if (thread != 0 && _proc is not null)
        {
            // A location hook for every thread would fire for each pixel any window moves.
            // Limiting it to one thread keeps that cost on one window.
            _locationHook = Native.SetWinEventHook(Native.EVENT_OBJECT_LOCATIONCHANGE, Native.EVENT_OBJECT_LOCATIONCHANGE,
                0, _proc, 0, thread, Native.WINEVENT_OUTOFCONTEXT | Native.WINEVENT_SKIPOWNPROCESS);
        }
    }

    private void WatchThreadOf(IntPtr hwnd)
    {
        if (hwnd == IntPtr.Zero) { return; }
        uint thread = Native.GetWindowThreadProcessId(hwnd, out uint pid);
        // Our own windows are never watched. The hook already skips our own process, so watching
        // our thread would only remove the hook from the window that matters.
        if (pid != (uint)Environment.ProcessId) { WatchThread(thread); }
    }

    private void DragMoved()
    {
        if (_drag is not { } d) { return; }
        long t0 = Stopwatch.GetTimestamp();
        var now = Native.Visible(d.Hwnd);
        if (now != d.Start) { d.Moved = true; }
        d.Last = now;
        // A resize changes the size while one edge on each axis stays where it was.
        d.Resizing = (now.W != d.Start.W || now.H != d.Start.H) &&
                     (now.L == d.Start.L || now.R == d.Start.R) &&
                     (now.T == d.Start.T || now.B == d.Start.B);

        // While resizing there is no zone preview; linked windows follow instead.
        if (d.Resizing)
        {
            if (d.Shown) { d.Shown = false; d.Hot = new(); HideZones?.Invoke(); }
            LinkedResize(d, now, false);
        }
        else if (ModifierDown())
        {
            // Under test, a point just inside the title bar stands in for the pointer.
            int px, py;
            // Under test, the point is 8 px below the window's top edge, centred across it.
            if (Paths.TestPointer) { px = now.Cx; py = now.T + 8; }
            else { Native.GetCursorPos(out var pt); (px, py) = (pt.X, pt.Y); }
            var mon = Monitors.At(px, py);
            if (d.Mon?.Key != mon.Key)
            {
                // Moving onto another display rebuilds the zones. Hot is set to { -1 }, which no
                // hit list can equal, so the preview is always redrawn.
                d.Mon = mon; d.Rects = RectsOf(mon); d.Hot = new() { -1 };
            }
            // SpanDistance is scaled to the display's DPI. Near a boundary between zones, Hit can
            // return more than one zone, and the window then spans them.
            var hit = ZoneMath.Hit(d.Rects, px, py, mon.Px(Cfg.SpanDistance));
            // The preview is only redrawn when the set of highlighted zones changes, not on every
            // pixel of movement.
            if (!d.Shown || !hit.SequenceEqual(d.Hot))
            {
                d.Hot = hit; d.Shown = true;
                ShowZones?.Invoke(mon, d.Rects, hit);
            }
        }
        else if (d.Shown)
        {
            d.Shown = false; d.Hot = new();
            HideZones?.Invoke();
        }
        long ticks = Stopwatch.GetTimestamp() - t0;
        DragEvents++; DragTicks += ticks;
        if (ticks > DragWorstTicks) { DragWorstTicks = ticks; }
        // A pass that takes 8 ms or more counts as slow. Example: at a 10,000,000 Hz frequency,
        // 80,000 ticks is 8 ms.
        if (ticks * 1000 / Stopwatch.Frequency >= 8) { DragSlow++; }
    }

    /// <summary>
    /// Windows that ended up beside the dragged one are windows the user chose to arrange
    /// together. Snapping means the other shares the grown window's edge, and stops there.
    /// </summary>
    private void LinkedResize(Drag d, Rect now, bool final)
    {
        if (!Cfg.LinkedResize || !_snaps.TryGetValue(d.Hwnd, out var own)) { return; }
        // Partners are worked out once per drag, on the first resize pass. An empty list then
        // stays as a result, so later passes return early.
        if (d.Linked is null)
        {
            d.Linked = new();
            // Only while the dragged window still sits where it was snapped.
            if (own.Rect != d.Start) { return; }
            var mon = Monitors.ByKey(own.Monitor);
            if (mon is null) { return; }
            // The tolerance is the layout gap in pixels plus 2. Example: a gap of 8 at 150%
            // scaling becomes 12, so tol is 14.
            int tol = mon.Px(LayoutOf(mon).Gap) + 2;
            foreach (var (hwnd, s) in _snaps.ToList())
            {
                if (hwnd == d.Hwnd || s.Monitor != own.Monitor || Native.IsIconic(hwnd)) { continue; }
                if (!SnapValid(hwnd)) { continue; }
                var o = d.Start;   // the dragged window, where the drag started
                var w = s.Rect;
                // vy and vx require the two windows to overlap along the shared edge. A window
                // only touching at a corner is never linked.
                bool vy = Math.Min(o.B, w.B) > Math.Max(o.T, w.T);
                bool vx = Math.Min(o.R, w.R) > Math.Max(o.L, w.L);
                // A neighbour across one of the dragged window's edges, no further than the gap.
                if (vy && w.L - o.R >= 0 && w.L - o.R <= tol) { d.Linked.Add((hwnd, 'R', w.L - o.R, w)); continue; }
                if (vy && o.L - w.R >= 0 && o.L - w.R <= tol) { d.Linked.Add((hwnd, 'L', o.L - w.R, w)); continue; }
                if (vx && w.T - o.B >= 0 && w.T - o.B <= tol) { d.Linked.Add((hwnd, 'B', w.T - o.B, w)); continue; }
                if (vx && o.T - w.B >= 0 && o.T - w.B <= tol) { d.Linked.Add((hwnd, 'T', o.T - w.B, w)); }
            }
        }
        if (d.Linked.Count == 0) { return; }

        long at = Environment.TickCount64;
        // Live updates of partners are limited to one every 16 ms, about one per frame at 60 Hz;
        // the final pass always runs.
        if (!final && at - d.LinkedAt < 16) { return; }
        d.LinkedAt = at;

        // The edge the partner shares, measured from where the dragged window's edge is now.
        foreach (var (hwnd, edge, gap, orig) in d.Linked)
        {
            // The partner keeps its far edge and moves its shared edge, keeping the original gap.
            // Example: dragged R moves from 960 to 1100 with gap 8, so the partner's L becomes
            // 1108.
            Rect t = edge switch
            {
                'L' => new(orig.L, orig.T, now.L - gap, orig.B),
                'B' => new(orig.L, now.B + gap, orig.R, orig.B),
                'R' => new(now.R + gap, orig.T, orig.R, orig.B),
                _ => new(orig.L, orig.T, orig.R, now.T - gap),
            };
            // If the dragged window would squeeze a partner below 120×80, that partner stops where
            // it last was and is not made smaller.
            if (t.W < 120 || t.H < 80) { continue; }
            if (final)
            {
                // One move, and then the zone of the exact size, like any other snap.
                var mon = Monitors.Of(t);
                var got = Placer.Place(hwnd, t, mon.Work);
                if (_snaps.TryGetValue(hwnd, out var s)) { s.Rect = got.Got; }
                Remember(hwnd);
            }
            else if (Native.GetWindowRect(hwnd, out var wr))
            {
                var r = Native.Visible(hwnd);
                if (r == t) { continue; }
                // The visible frame differs from GetWindowRect by the invisible resize borders.
                // The target is widened by those borders so the visible edges land on t.
                int dl = r.L - wr.L, dt = r.T - wr.T, dr = wr.R - r.R, db = wr.B - r.B;
                // Asynchronous and without activation or z-order change, so a slow app cannot
                // stall the drag.
                Native.SetWindowPos(hwnd, 0, t.L - dl, t.T - dt, t.W + dl + dr, t.H + dt + db,
                    Native.SWP_NOACTIVATE | Native.SWP_NOZORDER | Native.SWP_ASYNCWINDOWPOS);
                if (_snaps.TryGetValue(hwnd, out var s)) { s.Rect = t; }
            }
        }
    }

    private void EndDrag(bool finished)
    {
        var d = _drag;
        if (d is null) { return; }
        _drag = null;
        _modifierTimer?.Stop();
        // A drop snaps only if the drag finished with the preview shown and a real zone hit. The
        // -1 placeholder set on a display change never snaps.
        bool hadZones = finished && d.Shown && d.Hot.Count > 0 && d.Hot[0] >= 0 && d.Mon is not null;
        // The preview is hidden for cancelled drags too, before the early return.
        if (d.Shown) { HideZones?.Invoke(); }
        if (!finished) { return; }
        if (hadZones)
        {
            // Dragging is not a resize, so the window "put it back" goes to is the one it
            // was in before the drag began, not the size it picked up along the way.
            var before = _snaps.TryGetValue(d.Hwnd, out var prev) && prev.Rect == d.Start ? prev.Before : d.Start;
            SnapTo(d.Hwnd, d.Mon!, d.Hot);
            // SnapTo sets its own Before from the window's current place, which is mid-drag, so it
            // is overwritten here.
            if (_snaps.TryGetValue(d.Hwnd, out var fresh)) { fresh.Before = before; }
        }
        else if (d.Resizing && _snaps.TryGetValue(d.Hwnd, out var s))
        {
            // A plain resize keeps the zone it was snapped to.
            LinkedResize(d, Native.Visible(d.Hwnd), true);
            // The final LinkedResize runs first, using the dragged window's final edges. Then the
            // snap takes on the resized rectangle, so SnapValid still treats the window as
            // snapped.
            s.Rect = Native.Visible(d.Hwnd);
            Remember(d.Hwnd);
        }
        else if (d.Moved)
        {
            // A plain drag makes a floating window again.
            _snaps.Remove(d.Hwnd);
            Remember(d.Hwnd);
        }
        // The location hook goes back to the foreground window's thread once the drag ends.
        WatchThreadOf(Native.GetForegroundWindow());
    }
    #endregion

    #region Shortcuts

    private HwndSource? _hotkeyWindow;
    private readonly Dictionary<int, Action> _hotkeyActions = new();

    /// <summary>Per-shortcut state for the editor: text, whether it registered, and why not.</summary>
    public Dictionary<string, (string Text, bool Ok, string Why)> HotkeyState { get; } = new();
    public int HotkeysHeld => _hotkeyActions.Count;
    public nint HotkeyWindow => _hotkeyWindow?.Handle ?? 0;
    private bool _hotkeysSuspended;

    public long HotkeyPresses;

    /// <summary>While shortcut capture is open, the global keys stay available to take over.</summary>
    public void SuspendHotkeys(bool suspended)
    {
        if (_hotkeysSuspended == suspended) { return; }
        _hotkeysSuspended = suspended;
        if (suspended) { RegisterHotkeys(Allowed(), false, none: true); }
        else { Apply(); }
    }

    private void RegisterHotkeys(bool allowed, bool run, bool none = false)
    {
        if (_hotkeyWindow is not null)
        {
            foreach (int id in _hotkeyActions.Keys) { Native.UnregisterHotKey(_hotkeyWindow.Handle, id); }
        }
        _hotkeyActions.Clear(); HotkeyState.Clear();
        SetKeyHook(false);
        if (!allowed)
        {
            _hotkeyWindow?.Dispose(); _hotkeyWindow = null;
            return;
        }
        if (_hotkeyWindow is null)
        {
            // A message-only window (HWND_MESSAGE) receives WM_HOTKEY without ever showing on
            // screen or in the taskbar.
            _hotkeyWindow = new HwndSource(new HwndSourceParameters("Trellis.Hotkeys")
            {
                ParentWindow = new IntPtr(-3), // HWND_MESSAGE
                Width = 0, Height = 0, WindowStyle = 0
            });
            _hotkeyWindow.AddHook(HotkeyHook);
        }

        var defs = new List<(string Name, string Hotkey, Action Run)>();
        foreach (var (a, _, _, _) in Actions.All)
        {
            // With none set, no shortcuts are registered. The loop breaks at once, and workspaces
            // are skipped because run is passed as false.
            if (none) { break; }
            // "Resume Trellis" keeps a working shortcut even while paused, or you
            // could never switch it back on from the keyboard.
            if (!run && a != Act.Pause) { continue; }
            defs.Add((a.ToString(), Cfg.HotkeyFor(a), () => Do(a)));
        }
        if (run)
        {
            foreach (var w in Db.Workspaces().Where(w => w.Hotkey != ""))
            {
                defs.Add(("Workspace:" + w.Id, w.Hotkey, () => OpenWorkspace(w.Id)));
            }
        }

        // Two shortcuts with one function is allowed, because the function is an
        // action. Two actions on one shortcut is not: one of them would never run and
        // there is no way to say which, so the second is refused and reported.
        var taken = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Ids start from 0x7E00 and go up in registration order. They are new on every call, since
        // all earlier ones are unregistered above.
        int serial = 0x7E00;
        foreach (var (name, text, act) in defs)
        {
            if (text == "") { continue; }
            if (!ParseHotkey(text, out int mods, out int vk))
            {
                HotkeyState[name] = (text, false, "Not a valid shortcut.");
                continue;
            }
            // Duplicates are found by modifiers and key, so "ctrl+a" and "Ctrl+A" count as one
            // shortcut.
            string key = $"{mods}:{vk}";
            if (taken.TryGetValue(key, out var other))
            {
                HotkeyState[name] = (text, false, $"Already used in Trellis for \"{Describe(other)}\".");
                continue;
            }
            int id = serial++;
            // MOD_NOREPEAT keeps a held key from repeating the action.
            if (!Native.RegisterHotKey(_hotkeyWindow!.Handle, id, mods | Native.MOD_NOREPEAT, vk))
            {
                int err = Marshal.GetLastWin32Error();
                HotkeyState[name] = (text, false,
                    err == Native.ERROR_HOTKEY_ALREADY_REGISTERED
                        ? "Taken by Windows or another app; choose another."
                        : $"Windows refused it (error {err}).");
                Log.Write($"Shortcut {text} for {name} was refused: error {err}.");
                continue;
            }
            taken[key] = name;
            _hotkeyActions[id] = act;
            HotkeyState[name] = (text, true, "");
        }
        // The Win+Arrow keyboard hook is optional, behind a setting.
        SetKeyHook(run && Cfg.WinArrows);
    }

    private string Describe(string name)
    {
        if (Enum.TryParse<Act>(name, out var a)) { return Actions.Label(a); }
        return "a workspace";
    }

    public void HotkeysChanged() => Apply();

    public static bool ParseHotkey(string text, out int mods, out int vk)
    {
        mods = 0; vk = 0;
        foreach (var part in text.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            switch (part.ToLowerInvariant())
            {
                case "ctrl": mods |= Native.MOD_CONTROL; continue;
                case "alt": mods |= Native.MOD_ALT; continue;
                case "shift": mods |= Native.MOD_SHIFT; continue;
                case "win": mods |= Native.MOD_WIN; continue;
            }
            // A single digit maps to WPF's D0..D9 keys, because Enum parsing would otherwise read
            // "1" as the enum's numeric value.
            string key = part.Length == 1 && char.IsDigit(part[0]) ? "D" + part : part;
            // Only one non-modifier key is allowed. A second one fails the whole shortcut.
            if (vk != 0 || !Enum.TryParse<Key>(key, true, out var k) || k == Key.None)
            {
                return false;
            }
            vk = KeyInterop.VirtualKeyFromKey(k);
        }
        // A shortcut needs both a key and at least one modifier. A bare key is never registered.
        return vk != 0 && mods != 0;
    }

    /// <summary>Turn a key press into the text a shortcut is saved as.</summary>
    public static string HotkeyText(Key key, bool ctrl, bool alt, bool shift, bool win)
    {
        if (key is Key.None or Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt or Key.RightAlt
            or Key.LeftShift or Key.RightShift or Key.LWin or Key.RWin or Key.System) { return ""; }
        string name = key is >= Key.D0 and <= Key.D9 ? (key - Key.D0).ToString() : key.ToString();
        // Modifiers are always written in the order Ctrl, Shift, Win, Alt, so one key press always
        // gives the same text.
        string text = (ctrl ? "Ctrl+" : "") + (shift ? "Shift+" : "") + (win ? "Win+" : "") + (alt ? "Alt+" : "") + name;
        return ctrl || alt || shift || win ? text : "";
    }

    #endregion

    #region Win+Arrow

    // Installed only when the setting is on.
    private nint _keyHook;
    private Native.LowLevelProc? _keyProc;

    private void SetKeyHook(bool on)
    {
        // Idempotent: turning the hook on twice, or off when it is not installed, does nothing.
        if (on == (_keyHook != 0)) { return; }
        if (!on)
        {
            Native.UnhookWindowsHookEx(_keyHook);
            _keyHook = 0; _keyProc = null;
            return;
        }
        _keyProc = KeyProc;
        // _keyProc holds the delegate in a field so the collector cannot free it while the hook is
        // installed.
        _keyHook = Native.SetWindowsHookExW(Native.WH_KEYBOARD_LL, _keyProc, Native.GetModuleHandleW(null), 0);
        if (_keyHook == 0) { Log.Write("Win+Arrow could not be taken over: error " + Marshal.GetLastWin32Error()); }
    }

    private nint KeyProc(int code, nint wParam, nint lParam)
    {
        if (code >= 0 && Running && (wParam == Native.WM_KEYDOWN || wParam == Native.WM_SYSKEYDOWN))
        {
            int vk = Marshal.ReadInt32(lParam);
            if (vk is >= Native.VK_LEFT and <= Native.VK_DOWN)
            {
                bool win = Native.KeyDown(Native.VK_LWIN) || Native.KeyDown(Native.VK_RWIN);
                bool rest = Native.KeyDown(Native.VK_CONTROL) || Native.KeyDown(Native.VK_MENU) || Native.KeyDown(Native.VK_SHIFT);
                // Only a bare Win+Arrow is taken over. With Ctrl, Alt or Shift also held the press
                // passes through, so Windows keeps its own Win+Shift+Arrow and the others.
                if (win && !rest)
                {
                    var hwnd = Native.GetForegroundWindow();
                    if (Win.Check(hwnd, Cfg) == Why.Ok)
                    {
                        // Left and right step through zones, up fills the nearest zone, and down
                        // puts the window back where it was.
                        var act = vk == Native.VK_LEFT ? Act.PrevZone : vk == Native.VK_RIGHT ? Act.NextZone
                                  : vk == Native.VK_UP ? Act.FillZone : Act.PutBack;
                        _ui.BeginInvoke(() => Do(act, hwnd));
                        // A press of an unassigned key keeps the Win key's release from opening Start.
                        Native.keybd_event(0xE8, 0, 0, UIntPtr.Zero);
                        Native.keybd_event(0xE8, 0, Native.KEYEVENTF_KEYUP, UIntPtr.Zero);
                        return 1;
                    }
                }
            }
        }
        // Only a Win+Arrow that was handled returns 1 and stops the key; everything else,
        // including key-ups and injected presses, goes on down the hook chain.
        return Native.CallNextHookEx(_keyHook, code, wParam, lParam);
    }
    #endregion

    #region New windows

    /// <summary>
    /// A window that opens and just sits wherever it chose: a rule for the app, a pending
    /// slot from a workspace being opened, or - if neither - a remembered place.
    /// </summary>
    private void Appeared(IntPtr hwnd)
    {
        // Windows re-uses handles. Anything already there when Trellis started was
        // left alone before, and must not be moved later.
        if (_seen.Contains(hwnd) || (Native.Style(hwnd) & Native.WS_CHILD) != 0) { return; }
        // Once _seen grows past 4000, handles of destroyed windows are dropped, so the set stays
        // small over long sessions.
        if (_seen.Count > 4000) { _seen.RemoveWhere(h => !Native.IsWindow(h)); }
        _seen.Add(hwnd);
        // When nothing could place the window, no timer is started at all.
        if (_pending.Count == 0 && !Cfg.RulesOn && !Cfg.PositionMemory) { return; }
        // A delay of 150 ms lets the app finish creating the window before it is checked and
        // moved.
        Later(150, () => NewWindow(hwnd, 0));
    }

    private sealed class Run
    {
        public int Placed;
        public int Wanted;
        public bool AllStarted;
        public string Name = "";
        public List<string> Problems = new();
    }
    private Run? _run;

    private void NewWindow(IntPtr hwnd, int attempt)
    {
        if (Win.Check(hwnd, Cfg) != Why.Ok)
        {
            // Some apps create a window that is not shown, then configure it and show
            // it. A single retry is enough and leaves ordinary windows untouched.
            if (attempt == 0 && Native.IsWindow(hwnd))
            {
                Later(600, () => NewWindow(hwnd, 1));
            }
            return;
        }
        var info = Win.Describe(hwnd);
        Target? target = null;
        string how = "";

        // A pending item whose title matches exactly is preferred. Otherwise any pending item for
        // the same app claims the window, in list order.
        var pend = _pending.FirstOrDefault(p => p.Item.Title != "" && p.Item.Title == info.Title && SameApp(p.Item.Exe, p.Item.AppId, info))
                   ?? _pending.FirstOrDefault(p => SameApp(p.Item.Exe, p.Item.AppId, info));
        if (pend is not null)
        {
            // The pending item is removed once claimed, so each launch places exactly one window.
            _pending.Remove(pend);
            pend.Run.Placed++;
            target = pend.Item.Target; how = "workspace " + pend.Run.Name;
            RunProgress(pend.Run);
        }
        else if (Cfg.RulesOn)
        {
            var rule = Db.Rules().FirstOrDefault(r => r.Enabled && r.Exe != "" && RuleMatches(r, info));
            if (rule is not null) { target = rule.Target; how = "rule"; }
        }
        if (target is null)
        {
            // No rule and no workspace: just remember where it opened, once it has settled.
            Later(1000, () => Remember(hwnd));
            return;
        }
        var got = PlaceTarget(hwnd, target);
        Log.Write($"New window {info.ExeName} \"{info.Title}\" placed by {how} at {got.Got}{(got.Exact ? "" : " (" + got.Note + ")")}.");
        // Some apps reposition their own window after showing it. One check after 800 ms puts it
        // back, unless the user is dragging it, it was minimised, or it is meant to be maximised.
        Later(800, () =>
        {
            if (_drag?.Hwnd == hwnd || !Native.IsWindow(hwnd) || Native.IsIconic(hwnd) || target.Maximised) { return; }
            if (Native.Visible(hwnd) != got.Got) { PlaceTarget(hwnd, target); }
        });
    }

    private static bool SameApp(string exe, string? appId, WinInfo w)
    {
        // AppUserModelId is what tells two copies of one executable apart, so when
        // both sides have one it is the whole test.
        if (appId is not null && w.AppId is not null)
        {
            // When both sides have an app id, it alone decides the match, even if the executables
            // differ.
            return appId.Equals(w.AppId, StringComparison.OrdinalIgnoreCase);
        }
        if (!Path.GetFileName(exe).Equals(w.ExeName, StringComparison.OrdinalIgnoreCase)) { return false; }
        // For File Explorer only its folder windows count.
        return !w.ExeName.Equals("explorer.exe", StringComparison.OrdinalIgnoreCase) ||
               w.Class is "CabinetWClass" or "ExploreWClass";
    }

    private static bool RuleMatches(Rule r, WinInfo w)
    {
        // A rule with a full path must match that exact file. A bare name matches the file name
        // anywhere, with the same Explorer restriction as SameApp.
        bool exe = Path.IsPathRooted(r.Exe)
            ? r.Exe.Equals(w.Exe, StringComparison.OrdinalIgnoreCase)
            : SameApp(r.Exe, null, w);
        // An empty title in a rule matches every title. Otherwise the rule's title is a
        // case-insensitive substring of the window's title.
        return exe && (r.Title == "" || w.Title.Contains(r.Title, StringComparison.OrdinalIgnoreCase));
    }
    #endregion

    #region Workspaces

    /// <summary>Remember what every window is doing right now.</summary>
    public Workspace Capture(string name)
    {
        var w = new Workspace { Name = name };
        if (!Allowed() || !Running) { return w; }
        Monitors.Refresh();
        foreach (var m in Monitors.All) { w.Layouts[m.Key] = LayoutOf(m).Id; }
        var folders = ExplorerFolders();
        foreach (var hwnd in Win.All(Cfg, false))
        {
            var info = Win.Describe(hwnd);
            if (info.Exe == "") { continue; }
            var item = new WorkspaceItem
            {
                Exe = info.Exe, Name = FriendlyName(info.Exe),
                Title = info.Title, AppId = info.AppId, Target = TargetOf(hwnd)
            };
            if (folders.TryGetValue(hwnd, out var folder))
            {
                // A File Explorer window is a folder, not a program, so as a command
                // line of its own it would just run explorer.exe and land on Desktop.
                // The path is how it is reopened.
                item.Args = "\"" + folder + "\"";
            }
            else if (info.Class != "ApplicationFrameWindow")
            {
                // A Store app, Settings included, lives in an ApplicationFrameWindow and
                // its host's command line says nothing about it. Those windows are
                // reopened by their AppUserModelId, without arguments.
                string args = ArgsOf(Native.CommandLine(info.Pid));
                // ArgsGuessed marks arguments read from the process, not entered by the user. An
                // empty string counts as no guess.
                if (Replayable(args)) { item.Args = args; item.ArgsGuessed = args != ""; }
            }
            w.Items.Add(item);
        }
        Db.Save(w);
        Changed?.Invoke();
        return w;
    }

    public static string FriendlyName(string exe)
    {
        try
        {
            var info = FileVersionInfo.GetVersionInfo(exe);
            if (!string.IsNullOrWhiteSpace(info.FileDescription)) { return info.FileDescription.Trim(); }
        }
        catch { }
        return Path.GetFileNameWithoutExtension(exe);
    }

    /// <summary>
    /// The parameters a process was started with, so a workspace can start it again the
    /// same way. Everything before them is the executable.
    /// </summary>
    public static string ArgsOf(string commandLine)
    {
        string s = commandLine.TrimStart();
        if (s.StartsWith('"'))
        {
            // A quoted executable path ends at the next quote. With no closing quote, there are no
            // arguments.
            int close = s.IndexOf('"', 1);
            return close < 0 ? "" : s[(close + 1)..].Trim();
        }
        int gap = s.IndexOf(' ');
        return gap < 0 ? "" : s[(gap + 1)..].Trim();
    }

    /// <summary>
    /// Arguments worth starting a program with again: not overly long, and not the ones a
    /// process gets when it is started by COM, as a helper process or in the background.
    /// </summary>
    private static bool Replayable(string args) =>
        args.Length < 2000
        && !args.Contains("-Embedding", StringComparison.OrdinalIgnoreCase)
        && !args.Contains("--type=")
        && !args.Contains("-ServerName:")
        && !args.Contains("/prefetch:", StringComparison.OrdinalIgnoreCase)
        && !args.Contains("--no-startup-window");

    /// <summary>What every Explorer folder window is open on, by window handle.</summary>
    private static Dictionary<nint, string> ExplorerFolders()
    {
        var folders = new Dictionary<nint, string>();
        try
        {
            // Late-bound, so that no library is needed for one window of the sort.
            var shellType = Type.GetTypeFromProgID("Shell.Application");
            if (shellType is null) { return folders; }
            // dynamic COM access to the shell's windows. Each window is wrapped in its own try, so
            // one window that cannot be read does not lose the rest.
            dynamic shell = Activator.CreateInstance(shellType)!;
            dynamic windows = shell.Windows();
            int n = windows.Count;
            for (int i = 0; i < n; i++)
            {
                try
                {
                    dynamic w = windows.Item(i);
                    if (w == null) { continue; }
                    nint handle = (nint)Convert.ToInt64(w.HWND);
                    string path = w.Document.Folder.Self.Path;
                    if (!string.IsNullOrEmpty(path)) { folders[handle] = path; }
                }
                catch { }
            }
        }
        catch (Exception ex) { Log.Write("Explorer folders: " + ex.Message); }
        return folders;
    }

    /// <summary>
    /// Where an app is to be found when only its file name is known: App Paths in the
    /// registry, then PATH, then the usual per-user and per-machine VS Code folders and
    /// the WindowsApps aliases.
    /// </summary>
    public static string ResolveExe(string exe)
    {
        if (Path.IsPathRooted(exe)) { return exe; }
        // App Paths first: the registry knows where most common applications live.
        foreach (var root in new[] { Registry.CurrentUser, Registry.LocalMachine })
        {
            try
            {
                using var key = root.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + exe);
                // The registry value may be quoted. It counts only if the file exists.
                if (key?.GetValue(null) is string reg && File.Exists(reg.Trim('"'))) { return reg.Trim('"'); }
            }
            catch { }
        }
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string programs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                 .Append(Path.Combine(local, @"Programs\Microsoft VS Code"))
                 .Append(Path.Combine(programs, "Microsoft VS Code"))
                 .Append(Path.Combine(local, @"Microsoft\WindowsApps")))
        {
            // A malformed PATH entry is skipped instead of stopping the search.
            try { string full = Path.Combine(dir.Trim(), exe); if (File.Exists(full)) { return full; } }
            catch { }
        }
        // An unresolved name is returned as given, so the shell can still try its own lookup.
        return exe;
    }

    /// <summary>
    /// Start one workspace item: a packaged app through its AppUserModelId, anything else
    /// by its executable and arguments.
    /// </summary>
    private static void Launch(WorkspaceItem item)
    {
        string exe = ResolveExe(item.Exe);
        // A Store app is not an executable one can start directly; Windows names it
        // with its AppUserModelId and starts it as a package.
        if (item.AppId is not null && (!File.Exists(exe) || exe.Contains(@"\WindowsApps\", StringComparison.OrdinalIgnoreCase)))
        {
            var packaged = new ProcessStartInfo("explorer.exe", @"shell:AppsFolder\" + item.AppId);
            packaged.UseShellExecute = true;
            Process.Start(packaged)?.Dispose();
            return;
        }
        var psi = new ProcessStartInfo(exe, item.Args) { UseShellExecute = true };
        // Some apps look for files beside themselves, so a resolved executable starts in its own
        // folder.
        if (Path.IsPathRooted(exe)) { psi.WorkingDirectory = Path.GetDirectoryName(exe) ?? psi.WorkingDirectory; }
        Process.Start(psi)?.Dispose();
    }

    /// <summary>
    /// Put a workspace's windows where they were. Windows that are already open keep
    /// their windows; missing ones are started, and each is placed when it appears.
    /// Windows that are open but not in the workspace are left where they are, unless
    /// the workspace says to tidy them away.
    /// </summary>
    public string OpenWorkspace(long id)
    {
        if (!Allowed()) { return "refused: no licence"; }
        if (!Running) { return "paused"; }
        var w = Db.Workspaces().FirstOrDefault(x => x.Id == id);
        if (w is null) { return "no such workspace"; }

        Monitors.Refresh();
        foreach (var (key, layoutId) in w.Layouts)
        {
            var m = Monitors.ByKey(key);
            // Only stored layouts that still exist and differ from the current one are applied.
            // Windows are not reflowed, because each is placed below.
            if (m is not null && Layouts.Any(l => l.Id == layoutId) && LayoutOf(m).Id != layoutId)
            {
                SetLayout(m, layoutId, false);
            }
        }

        // Opening a workspace drops what an earlier one was still waiting for. _run is replaced,
        // so the earlier StartItems loop stops at its next check.
        _pending.Clear();
        var run = _run = new Run { Name = w.Name, Wanted = w.Items.Count };
        var open = Win.All(Cfg, true).Select(Win.Describe).ToList();
        var claimed = new HashSet<IntPtr>();
        var missing = new List<WorkspaceItem>();

        foreach (var item in w.Items)
        {
            // claimed makes sure two items for the same app take two different windows, never the
            // same one twice.
            var same = open.Where(o => !claimed.Contains(o.Hwnd) && SameApp(item.Exe, item.AppId, o)).ToList();
            // An exact title match is preferred. Otherwise the first open window of that app is
            // taken.
            var exact = same.FirstOrDefault(o => item.Title != "" && o.Title == item.Title) ?? same.FirstOrDefault();
            if (exact is null)
            {
                missing.Add(item); continue;
            }
            claimed.Add(exact.Hwnd);
            PlaceTarget(exact.Hwnd, item.Target);
            run.Placed++;
        }
        if (w.MinimiseOthers)
        {
            foreach (var o in open)
            {
                if (!claimed.Contains(o.Hwnd) && !Native.IsIconic(o.Hwnd))
                {
                    Native.ShowWindow(o.Hwnd, Native.SW_SHOWMINNOACTIVE);
                }
            }
        }

        // launch one at a time, and let the window appear, or the two copies race
        StartItems(missing, run);
        return $"{run.Placed} in place, {missing.Count} starting";
    }

    public string OpenWorkspace(string name)
    {
        var w = Db.Workspaces().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        return w is null ? "no such workspace" : OpenWorkspace(w.Id);
    }

    // Programs a workspace has started, waiting for the window each one is going to
    // open. Started one at a time.
    private readonly List<Pending> _pending = new();
    private DispatcherTimer? _pendingTimer;

    private sealed record Pending(WorkspaceItem Item, Run Run, long Deadline);

    /// <summary>How the last workspace came out.</summary>
    public string LastWorkspaceResult { get; private set; } = "";

    private async void StartItems(List<WorkspaceItem> items, Run run)
    {
        try
        {
            foreach (var item in items)
            {
                // The loop stops if a newer workspace was opened or Trellis stopped during the
                // delay.
                if (_run != run || !Running) { return; }
                try
                {
                    var p = new Pending(item, run, Environment.TickCount64 + Math.Clamp(Cfg.LaunchTimeout, 5, 300) * 1000L);
                    // The item is added to the pending list before launching, because the window
                    // can appear before Launch returns. If the launch fails, it is removed again.
                    _pending.Add(p);
                    try { Launch(item); }
                    catch { _pending.Remove(p); throw; }
                }
                catch (Exception ex) { run.Problems.Add(item.Name + " could not be started (" + ex.Message.TrimEnd('.') + ")"); }
                // A pause of 350 ms between launches keeps two copies of one app from both
                // claiming the same pending item.
                await Task.Delay(350);
            }
            // The result can only be reported once every item has been started. Until then,
            // placing a window must not finish the run.
            run.AllStarted = true;
            RunProgress(run);
            if (_pending.Count > 0)
            {
                // The one-second timer only expires launches that never showed a window.
                // RunProgress stops it once the run is complete.
                _pendingTimer ??= new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (_, _) => ExpirePending(), _ui);
                _pendingTimer.Start();
            }
        }
        catch (Exception ex) { Log.Write("Workspace: " + ex); }
    }

    private void ExpirePending()
    {
        long now = Environment.TickCount64;
        foreach (var p in _pending.Where(p => p.Deadline < now).ToList())
        {
            _pending.Remove(p);
            p.Run.Problems.Add(p.Item.Name + " did not open a window in time");
        }
        if (_pending.Count == 0) { _pendingTimer?.Stop(); }
        if (_run is { } run) { RunProgress(run); }
    }

    /// <summary>Signal when every window is in its place - or has not come to be.</summary>
    private void RunProgress(Run run)
    {
        // The run is reported once only: its the current run, all items are started, and none are
        // still pending.
        if (run != _run || !run.AllStarted || _pending.Any(p => p.Run == run)) { return; }
        _pendingTimer?.Stop();
        LastWorkspaceResult = $"{run.Name}: {run.Placed} of {run.Wanted} windows in place" +
            (run.Problems.Count > 0 ? ". " + string.Join("; ", run.Problems) + "." : "");
        Log.Write("Workspace " + LastWorkspaceResult);
        Say?.Invoke(LastWorkspaceResult);
        _run = null;
        Changed?.Invoke();
    }
    #endregion

    #region Remembering where windows are

    public string Profile => _profile;
    public int Remembered => _memory.TryGetValue(_profile, out var d) ? d.Count : 0;

    // One place per window, per display setup. A record only ever holds the rectangle
    // the window was in under that setup, so the shape of a setup decides which
    // record applies.
    private sealed record Mem(Rect Rect, bool Max);
    private readonly Dictionary<string, Dictionary<IntPtr, Mem>> _memory = new();
    private readonly Dictionary<string, Dictionary<IntPtr, Snap>> _snapsByProfile = new();
    private readonly HashSet<IntPtr> _touched = new();
    private string _profile = "", _quick = "";

    private void StartMemory()
    {
        _profile = Monitors.ProfileKey;
        _quick = Monitors.Quick;
        // The memory starts unfrozen, even if Trellis was paused during a sleep.
        _frozen = false;
        // Subscribed once. SystemEvents holds strong references to the handlers until they are
        // removed in StopMemory.
        if (!_listening)
        {
            SystemEvents.DisplaySettingsChanged += OnDisplay;
            SystemEvents.PowerModeChanged += OnPower;
            SystemEvents.SessionSwitch += OnSession;
            _listening = true;
        }
        Snapshot();
    }

    private void StopMemory()
    {
        if (_listening)
        {
            SystemEvents.DisplaySettingsChanged -= OnDisplay;
            SystemEvents.PowerModeChanged -= OnPower;
            SystemEvents.SessionSwitch -= OnSession;
            _listening = false;
        }
        _touchTimer?.Stop(); _displayTimer?.Stop(); _touched.Clear();
    }

    private bool _listening;
    private bool _frozen;

    /// <summary>
    /// SystemEvents call on their own thread, so the work is moved to the UI thread.
    /// </summary>
    private void OnDisplay(object? sender, EventArgs e) => _ui.BeginInvoke(DisplaySoon);
    private void OnSession(object? sender, SessionSwitchEventArgs e)
    {
        // Coming back from the lock screen, or a console or remote connection.
        if (e.Reason is SessionSwitchReason.SessionUnlock
            or SessionSwitchReason.ConsoleConnect or SessionSwitchReason.RemoteConnect)
        {
            _ui.BeginInvoke(DisplaySoon);
        }
    }
    private void OnPower(object? sender, PowerModeChangedEventArgs e) =>
        _ui.BeginInvoke(() => Power(e.Mode == PowerModes.Suspend, e.Mode == PowerModes.Resume));

    /// <summary>
    /// Asleep, the displays are powered down and Windows sweeps the windows off them.
    /// Left alone, that would be remembered as the windows' place. Frozen until awake
    /// and settled; then the displays are checked again.
    /// </summary>
    private void Power(bool suspend, bool resume)
    {
        if (!Running) { return; }
        if (suspend) { _frozen = true; Log.Write("Going to sleep: window positions frozen."); return; }
        if (resume)
        {
            Log.Write("Awake again.");
            // After waking, 4 s pass before the displays are checked and the memory is unfrozen,
            // so the positions Windows shuffled through meanwhile are not remembered.
            Later(4000, () => { _frozen = false; DisplayChanged(); });
        }
    }

    private DispatcherTimer? _displayTimer;

    private void DisplaySoon()
    {
        if (!Running) { return; }
        _displayTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(1500), DispatcherPriority.Background, (_, _) =>
        {
            _displayTimer!.Stop();
            if (Running && !_frozen) { DisplayChanged(); }
        }, _ui);
        // Stop then Start restarts the 1.5 s wait, so a burst of display events is handled once,
        // after it ends.
        _displayTimer.Stop(); _displayTimer.Start();
    }

    /// <summary>
    /// The display setup changed. Windows on a display that came back are put where they
    /// were; windows on a display that went away are left for Windows to move, and are put
    /// back when the display returns.
    /// </summary>
    public void DisplayChanged()
    {
        Monitors.Refresh();
        _assigned.Clear();
        var now = Monitors.ProfileKey;
        if (now != _profile)
        {
            Log.Write($"Displays changed: {_profile} -> {now} ({Monitors.ProfileSummary}).");
            // Snaps are kept per profile. Returning to a setup brings back the snaps made under
            // it.
            _snapsByProfile[_profile] = _snaps;
            _snaps = _snapsByProfile.GetValueOrDefault(now) ?? new();
            _profile = now;
            _quick = Monitors.Quick;
            EnsureProfile();
            // Restore comes before the snapshot, so the snapshot records windows already put back
            // and not where Windows moved them.
            int restored = !Cfg.PositionMemory ? 0 : RestoreMemory();
            Say?.Invoke($"Displays changed  ·  {Monitors.ProfileSummary}" +
                (restored > 0 ? $"  ·  {restored} window{(restored == 1 ? "" : "s")} put back" : ""));
            // Now is the moment to write down where everything is under the new setup.
            Snapshot();
        }
        else
        {
            _quick = Monitors.Quick;
            int restored = !Cfg.PositionMemory ? 0 : RestoreMemory();
            if (restored > 0) { Say?.Invoke($"{restored} window{(restored == 1 ? "" : "s")} put back"); }
        }
        Changed?.Invoke();
    }

    /// <summary>Put back the windows remembered for this setup that are not where they were.</summary>
    private int RestoreMemory()
    {
        if (!_memory.TryGetValue(_profile, out var d)) { return 0; }
        int moved = 0;
        foreach (var (hwnd, mem) in d.ToList())
        {
            // Closed windows are pruned as the memory is walked.
            if (!Native.IsWindow(hwnd)) { d.Remove(hwnd); continue; }
            if (Win.Check(hwnd, Cfg) != Why.Ok || Native.IsIconic(hwnd)) { continue; }
            bool maxed = Native.IsZoomed(hwnd);
            // Windows already in their remembered rectangle and maximise state are left alone, and
            // do not count as moved.
            if (Native.Visible(hwnd) == mem.Rect && maxed == mem.Max) { continue; }
            // The display is taken from the remembered rectangle, not from where the window is
            // now.
            var m = Monitors.Of(mem.Rect); var work = m.Work;
            if (mem.Max)
            {
                // The size the window had, on the display it is going to afterwards.
                var size = Native.Visible(hwnd);
                // Placed first as an ordinary window 40 px in from the work area's corner, no
                // larger than the area minus 80 px, so it is maximised on the intended display and
                // has a sensible size when restored.
                Placer.Place(hwnd, Rect.Sized(work.L + m.Px(40), work.T + m.Px(40),
                    Math.Min(size.W, work.W - m.Px(80)), Math.Min(size.H, work.H - m.Px(80))), work);
                Native.ShowWindow(hwnd, Native.SW_MAXIMIZE);
            }
            else
            {
                // Back into its remembered rectangle.
                Placer.Place(hwnd, mem.Rect, work);
            }
            moved++;
        }
        if (moved > 0) { Log.Write($"Position memory: {moved} windows put back for {_profile}."); }
        return moved;
    }

    private void Snapshot()
    {
        if (!Cfg.PositionMemory) { return; }
        foreach (var hwnd in Win.All(Cfg, false)) { Remember(hwnd); }
    }

    private DispatcherTimer? _touchTimer;

    private void Touch(IntPtr hwnd)
    {
        // Touches are batched. The 400 ms timer does not restart on each new touch, so a stream of
        // events is written at most every 400 ms.
        if (!Cfg.PositionMemory || _frozen || (Native.Style(hwnd) & Native.WS_CHILD) != 0) { return; }
        _touched.Add(hwnd);
        _touchTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(400), DispatcherPriority.Background, (_, _) =>
        {
            _touchTimer!.Stop();
            foreach (var h in _touched) { Remember(h); }
            _touched.Clear();
        }, _ui);
        if (!_touchTimer.IsEnabled) { _touchTimer.Start(); }
    }

    private void Remember(IntPtr hwnd)
    {
        // Never while a display (or its scaling, which reports a lower resolution) has
        // just changed: a window Windows is rearranging is not where the user put it.
        if (!Running || !Cfg.PositionMemory || _frozen) { return; }
        // Quick is compared against its value at the last profile change. A difference means the
        // displays are changing and DisplayChanged has not run yet.
        if (Monitors.Quick != _quick) { return; }
        if (Native.IsIconic(hwnd) || Win.Check(hwnd, Cfg) != Why.Ok) { return; }
        if (!_memory.TryGetValue(_profile, out var d)) { _memory[_profile] = d = new(); }
        // Past 500 entries, handles of destroyed windows are pruned from this profile's memory
        // before another is added.
        if (d.Count > 500)
        {
            foreach (var h in d.Keys.Where(h => !Native.IsWindow(h)).ToList()) { d.Remove(h); }
        }
        d[hwnd] = new(Native.Visible(hwnd), Native.IsZoomed(hwnd));
    }
    #endregion

    #region The command line
    /// <summary>
    /// The command line: report status, move a window, change a layout, open or save
    /// a workspace, or change a setting, so an automation tool can drive the same
    /// behaviour as the keyboard and the editor.
    /// </summary>
    public string Command(string[] a)
    {
        if (a.Length == 0) { return "no command"; }

        IntPtr hwnd = 0;
        // --hwnd and its value may appear anywhere. Both are removed, so the command and its
        // arguments keep their positions.
        int i = Array.IndexOf(a, "--hwnd");
        if (i >= 0 && i + 1 < a.Length)
        {
            // A value starting 0x is read as hex, anything else as decimal. A malformed value
            // throws to the caller.
            hwnd = (IntPtr)Convert.ToInt64(a[i + 1], a[i + 1].StartsWith("0x") ? 16 : 10);
            a = a.Where((_, j) => j != i && j != i + 1).ToArray();
        }
        string arg = a.Length > 1 ? a[1] : "";

        // Reading does not need a licence.
        if (a[0] == "status")
        {
            return JsonSerializer.Serialize(new
            {
                allowed = Allowed(), running = Running, paused = Cfg.Paused,
                hooks = HookCount, hotkeys = HotkeysHeld, hotkeyWindow = HotkeyWindow.ToString(),
                refused = HotkeyState.Where(h => !h.Value.Ok).ToDictionary(h => h.Key, h => h.Value.Text + ": " + h.Value.Why),
                taken = HotkeyState.Where(h => h.Value.Ok).Select(h => h.Key).ToList(),
                profile = _profile, displays = Monitors.ProfileSummary, elevated = Native.SelfElevated,
                remembered = Remembered,
                monitors = Monitors.All.Select(m => new
                {
                    m.Index, m.Key, m.Name, bounds = m.Bounds.ToString(), work = m.Work.ToString(),
                    m.Dpi, m.Primary, layout = LayoutOf(m).Name, zones = RectsOf(m).Select(r => r.ToString()).ToList()
                }),
                snaps = _snaps.Where(s => Native.IsWindow(s.Key)).Select(s => new
                {
                    hwnd = s.Key.ToString(), monitor = s.Value.Monitor,
                    zones = s.Value.Zones.Select(z => z + 1), rect = s.Value.Rect.ToString()
                }),
                pending = _pending.Count, workspace = LastWorkspaceResult,
                dragEvents = DragEvents,
                dragMilliseconds = DragEvents == 0 ? 0.0 : Math.Round(DragTicks * 1000.0 / Stopwatch.Frequency / DragEvents, 4),
                dragWorstMilliseconds = Math.Round(DragWorstTicks * 1000.0 / Stopwatch.Frequency, 4),
                placements = Placer.Count, inexact = Placer.InexactCount,
                hotkeyPresses = HotkeyPresses, dragSlow = DragSlow
            });
        }

        if (a[0] == "quit")
        {
            _ui.BeginInvoke(() => QuitRequested?.Invoke());
            return "bye";
        }
        if (!Allowed()) { return "refused: no licence"; }

        switch (a[0])
        {
            case "layout-gap":
            {
                var l = Layouts.FirstOrDefault(l => l.Name.Equals(arg, StringComparison.OrdinalIgnoreCase));
                // Gap and margin are limited to 0..200. LayoutsChanged clears the cached layouts
                // and assignments so the new values are used.
                if (l is null || a.Length < 4 || !int.TryParse(a[2], out var gap) || !int.TryParse(a[3], out var margin)) { return "layout-gap <name> <gap> <margin>"; }
                l.Gap = Math.Clamp(gap, 0, 200); l.Margin = Math.Clamp(margin, 0, 200);
                Db.Save(l); LayoutsChanged();
                return $"{l.Name}: gap {l.Gap}, margin {l.Margin}";
            }

            case "do":
                return !Enum.TryParse<Act>(arg, true, out var act) ? "unknown action" : Do(act, hwnd);

            case "snap":
            {
                if (!Running) { return "paused"; }
                if (hwnd == 0) { hwnd = Native.GetForegroundWindow(); }
                var why = Win.Check(hwnd, Cfg);
                if (why != Why.Ok) { return Refuse(hwnd, why); }
                Monitors.Refresh();
                // An optional display number; otherwise the window's own display.
                var sm = a.Length > 2 && int.TryParse(a[2], out var si) && si >= 1 && si <= Monitors.All.Count
                    ? Monitors.All[si - 1] : Monitors.Of(hwnd);
                var zones = arg.Split(new[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.TryParse(s, out var n) ? n - 1 : -1).ToList();
                int n = RectsOf(sm).Length;
                if (zones.Count == 0 || zones.Any(z => z < 0 || z >= n)) { return $"this layout has {n} zones"; }
                return Report(SnapTo(hwnd, sm, zones), "zones " + arg);
            }

            case "size":
            {
                var (w, h) = ParseSize(arg);
                if (w == 0) { return "give a size like 1280x720"; }
                if (hwnd == 0) { hwnd = Native.GetForegroundWindow(); }
                return Resize(hwnd, w, h);
            }

            case "check":
                return Win.Check(hwnd, Cfg).ToString();

            case "windows":
            {
                // For picking apart "nothing can move this window": which ones, why,
                // and what handle to put into a rule or a test.
                var list = new List<object>();
                Native.EnumWindows((h, _) =>
                {
                    if (!Native.IsWindowVisible(h)) { return true; }
                    var why = Win.Check(h, Cfg);
                    // Windows that could never be placed are left out, which keeps the list to
                    // ones worth looking at.
                    if (why is Why.NotAWindow or Why.TooSmall or Why.FullScreen) { return true; }
                    var w = Win.Describe(h);
                    list.Add(new { hwnd = h.ToString(), why = why.ToString(), exe = w.ExeName, cls = w.Class, rect = Native.Visible(h).ToString() });
                    return true;
                }, 0);
                return JsonSerializer.Serialize(list);
            }

            case "layout":
            {
                Monitors.Refresh();
                var l = Layouts.FirstOrDefault(l => l.Name.Equals(arg, StringComparison.OrdinalIgnoreCase));
                if (l is null) { return "no such layout"; }
                var m = a.Length > 2 && int.TryParse(a[2], out var n) && n >= 1 && n <= Monitors.All.Count
                    ? Monitors.All[n - 1] : Monitors.Primary;
                SetLayout(m, l.Id);
                return $"layout {l.Name} on display {m.Index}";
            }

            case "workspace":
                return OpenWorkspace(arg);

            case "save-workspace":
            {
                if (arg == "") { return "give a name"; }
                var w = Capture(arg);
                if (a.Length > 2 && a[2] == "minimise-others")
                {
                    w.MinimiseOthers = true;
                    Db.Save(w);
                }
                // The new workspace may have a shortcut, so the shortcuts are registered again.
                HotkeysChanged();
                return $"saved {w.Name}: {w.Items.Count} windows";
            }

            case "pause": SetPaused(true); return "paused";
            case "resume": SetPaused(false); return "resumed";

            case "rule":
            {
                if (a.Length < 3) { return "rule <program> <zones> [title contains]"; }
                var zones = a[2].Split(new[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.TryParse(s, out var n) ? n - 1 : 0).ToList();
                Db.Save(new Rule { Exe = arg, Title = a.Length > 3 ? a[3] : "", Target = new Target { Monitor = Monitors.Primary.Key, Zones = zones } });
                Changed?.Invoke();
                return "rule saved";
            }

            case "set":
            {
                // Flag, number and text settings, by property name.
                if (a.Length < 3) { return "unknown setting"; }
                var prop = typeof(Settings).GetProperty(arg);
                if (prop is null) { return "unknown setting"; }
                // Only bool, int and string properties can be set. Bad values for bool or int
                // throw from Parse.
                object? value = prop.PropertyType == typeof(bool) ? bool.Parse(a[2])
                              : prop.PropertyType == typeof(int) ? int.Parse(a[2])
                              : prop.PropertyType == typeof(string) ? a[2] : null;
                if (value is null) { return "that setting cannot be set here"; }
                Db.Change(c => prop.SetValue(c, value));
                Apply();
                return arg + " = " + a[2];
            }

            case "exclude":
                if (arg == "") { return "give a program name"; }
                Db.Change(c => { if (!c.Exclusions.Contains(arg, StringComparer.OrdinalIgnoreCase)) { c.Exclusions.Add(arg); } });
                return "excluded " + arg;

            case "include":
                Db.Change(c => c.Exclusions.RemoveAll(x => x.Equals(arg, StringComparison.OrdinalIgnoreCase)));
                return "no longer excluded: " + arg;

            case "reload":
                LayoutsChanged(); Apply();
                return "reloaded";
        }
        return "unknown command";
    }
    #endregion

    private IntPtr HotkeyHook(IntPtr hwnd, int msg, IntPtr wParam, nint lParam, ref bool handled)
    {
        // Only ids this instance registered are handled. Other WM_HOTKEY messages pass through
        // with handled left false.
        if (msg == Native.WM_HOTKEY && _hotkeyActions.TryGetValue((int)wParam, out var act))
        {
            handled = true;
            HotkeyPresses++;
            try { act(); }
            catch (Exception ex) { Log.Write("Shortcut: " + ex); }
        }
        return IntPtr.Zero;
    }
}
