using System.Runtime.InteropServices;

namespace Trellis.Core;

/// <summary>
/// One display. Zones and workspaces are 0..10 000 in terms of <i>this</i> display's work area,
/// never the whole virtual screen, so moving a window to the next display carries its proportion
/// with it, and the same layout works on whichever display it lands on.
/// </summary>
public sealed record Mon(
    nint Handle, string Key, string Name,
    Rect Bounds, Rect Work, int Dpi, bool Primary, int Index)
{
    public double Scale => Dpi / 96.0;
    /// <summary>
    /// Converts a 100% size to this display's pixels. At Dpi 144, Scale is 1.5 and Px(10) is 15.
    /// </summary>
    public int Px(int at100) => (int)Math.Round(at100 * Scale);
}

public static class Monitors
{
    private static List<Mon>? _all;
    private static string? _profile;

    /// <summary>
    /// A stand-in for the display profile, so a display change can be rehearsed on a machine whose
    /// screens cannot actually be unplugged.
    /// </summary>
    public static string? Pretend { get; set; }

    public static IReadOnlyList<Mon> All => _all ??= Read();
    public static void Refresh()
    {
        _all = null;
        _profile = null;
    }

    public static Mon Primary => All.FirstOrDefault(m => m.Primary) ?? All[0];

    /// <summary>
    /// A blank key means the primary display. An unknown key gives null, and callers must handle
    /// that.
    /// </summary>
    public static Mon? ByKey(string key)
        => key == "" ? Primary : All.FirstOrDefault(m => m.Key == key);

    public static Mon Of(nint hwnd) => ByHandle(Native.MonitorFromWindow(hwnd, Native.MONITOR_DEFAULTTONEAREST));
    public static Mon At(int x, int y) => ByHandle(Native.MonitorFromPoint(new Native.Point { X = x, Y = y }, Native.MONITOR_DEFAULTTONEAREST));

    public static Mon Of(Rect r) => ByHandle(Native.MonitorFromRect(ref r, Native.MONITOR_DEFAULTTONEAREST));

    private static Mon ByHandle(nint handle)
    {
        var m = All.FirstOrDefault(x => x.Handle == handle);
        // A display that has been plugged in since we read the list: re-read once.
        if (m is null) { Refresh(); m = All.FirstOrDefault(x => x.Handle == handle) ?? Primary; }
        return m;
    }

    /// <summary>
    /// Index is 1-based, so Index % Count is the list position of the next display. With 3
    /// displays, Index 3 gives 0 and wraps to the first.
    /// </summary>
    public static Mon Next(Mon m) => All[m.Index % All.Count];

    private static List<Mon> Read()
    {
        var found = new List<(nint Handle, Native.MonitorInfoEx Info)>();
        Native.EnumDisplayMonitors(0, 0, (h, _, _, _) =>
        {
            var info = new Native.MonitorInfoEx { Size = Marshal.SizeOf<Native.MonitorInfoEx>() };
            if (Native.GetMonitorInfoW(h, ref info)) found.Add((h, info));
            return true;
        }, 0);
        // Left to right, top to bottom: the same order people arrange them in.
        var ordered = found.OrderBy(f => f.Info.Monitor.L).ThenBy(f => f.Info.Monitor.T).ToList();

        var list = new List<Mon>();
        var n = 0;
        foreach (var (handle, info) in ordered)
        {
            n++;
            // The monitor's model name is in the device path. Without a device path the key
            // falls back to the display's position in the list.
            var dev = new Native.DisplayDevice { Size = Marshal.SizeOf<Native.DisplayDevice>() };
            var id = Native.EnumDisplayDevicesW(info.Device, 0, ref dev, 1) ? dev.Id ?? "" : "";
            // Takes the second '#'-separated part of the device id as the model text. Ids with
            // fewer than three parts give none.
            var serial = id.Split('#') is [_, var h, _, ..] ? h : "";
            // Windows writes its own name when EDID is absent.
            if (serial.StartsWith("Default_", StringComparison.OrdinalIgnoreCase)) serial = "";
            // The lowercased device id keeps keys stable across letter case. The position-based
            // key changes if displays are rearranged.
            var key = id.Length > 0 ? id.ToLowerInvariant() : $"display-{n}";
            // A failed call leaves dpi 0, which is treated as 96 below.
            Native.GetDpiForMonitor(handle, 0, out var dpi, out _);

            var name = $"Display {n}" + (serial.Length > 0 ? $" · {serial}" : "")
                     + $" · {info.Monitor.W} × {info.Monitor.H}";
            list.Add(new Mon(handle, key, name, info.Monitor, info.Work,
                (int)(dpi == 0 ? 96 : dpi), (info.Flags & 1) != 0, n));
        }

        // Guarantees at least one display, so Primary's All[0] never throws.
        if (list.Count == 0)
            list.Add(new Mon(0, "display-1", "Display 1", new Rect(0, 0, 1920, 1080), new Rect(0, 0, 1920, 1040), 96, true, 1));
        return list;
    }

    /// <summary>
    /// The physical arrangement, as one word: how many displays, which make, what size. Workspaces
    /// saved for a three-monitor office are meaningless on a laptop, and the other way about, so
    /// they are saved against this.
    /// </summary>
    public static string ProfileKey
    {
        get
        {
            // Pretend skips the cache and is never stored in it, so clearing it returns to the
            // real profile.
            if (Pretend is not null) return Pretend;
            if (_profile is not null) return _profile;
            // Sorted by key so the fingerprint matches across boots; x/y so two same-resolution
            // screens differ.
            var raw = string.Join("|", All.OrderBy(m => m.Key).Select(m => $"{m.Key}@{m.Bounds.L},{m.Bounds.T},{m.Bounds.W},{m.Bounds.H}"));
            // 32-bit FNV-1a over the string's characters. "p3-…" then starts with the display
            // count for a readable prefix.
            uint h = 2166136261;
            foreach (var c in raw) h = (h ^ c) * 16777619;
            // Cached until Refresh, which the display-change path must call or the old profile
            // stays in use.
            return _profile = $"p{All.Count}-{h:x8}";
        }
    }

    public static string ProfileSummary =>
        Pretend is not null ? "Rehearsed display change" :
        (All.Count == 1 ? "1 display: " : $"{All.Count} displays: ") +
        string.Join(" + ", All.Select(m => $"{m.Bounds.W} × {m.Bounds.H}"));

    /// <summary>
    /// A cheap "have the monitors changed" signature. Full profile needs display device enumeration;
    /// this is the count and the virtual screen rectangle, which still changes on plug/unplug.
    /// </summary>
    public static string Quick => Pretend ?? $"{Native.GetSystemMetrics(80)}:{Native.GetSystemMetrics(76)},{Native.GetSystemMetrics(77)},{Native.GetSystemMetrics(78)},{Native.GetSystemMetrics(79)}";
}
