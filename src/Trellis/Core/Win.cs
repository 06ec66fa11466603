using System.IO;
using System.Runtime.InteropServices;
using static Trellis.Core.Native;

namespace Trellis.Core;

public static class Win
{
    /// <summary>
    /// Window classes of the taskbar, desktop, shell overlays, dialogs and menus; matched ignoring
    /// case.
    /// </summary>
    static readonly HashSet<string> SystemClasses = new(StringComparer.OrdinalIgnoreCase)
    {
        "Shell_TrayWnd", "Shell_SecondaryTrayWnd", "Progman", "WorkerW", "NotifyIconOverflowWindow",
        "Windows.UI.Core.CoreWindow", "XamlExplorerHostIslandWindow", "TaskListThumbnailWnd",
        "MultitaskingViewFrame", "ForegroundStaging", "#32770", "#32768", "TopLevelWindowForOverflowXamlIsland",
        "Shell_InputSwitchTopLevelWindow", "tooltips_class32", "ApplicationManager_DesktopShellWindow",
        "EdgeUiInputTopWndClass", "DV2ControlHost", "Button", "SysShadow", "IME", "MSCTFIME UI",
        "LockScreenBackstopFrame", "Shell_Dim",
    };

    // The same process is asked about many times in the same burst of work.
    // Caching for the length of one operation is safe; caching for the life
    // of the program is not, because pids get reused.
    static readonly Dictionary<uint, Native.Proc> Procs = new();

    /// <summary>
    /// Locked so concurrent callers share one cache; the lookup is by pid, so a window of a reused
    /// pid gets the old entry until ForgetProcesses runs.
    /// </summary>
    public static Native.Proc ProcOf(nint hwnd)
    {
        _ = Native.GetWindowThreadProcessId(hwnd, out var pid);
        lock (Procs)
        {
            if (Procs.TryGetValue(pid, out var p)) return p;
            // Clearing everything rather than evicting keeps the cache at roughly 400 entries
            // without tracking age.
            if (Procs.Count > 400) Procs.Clear();
            return Procs[pid] = Native.Process(pid);
        }
    }

    /// <summary>
    /// Call at the end of each operation, for the pid-reuse reason above.
    /// </summary>
    public static void ForgetProcesses() { lock (Procs) Procs.Clear(); }

    public static WinInfo Describe(nint hwnd)
    {
        var proc = ProcOf(hwnd);
        var cls = Native.ClassName(hwnd);
        var exe = proc.Path; var appId = proc.AppId;
        // UWP windows are hosted by ApplicationFrameHost; the real process is a child.
        if (cls == "ApplicationFrameWindow")
        {
            // The first child owned by another process supplies the real program; returning false
            // stops the walk. Children in the host's own process are skipped.
            Native.EnumChildWindows(hwnd, (child, _) =>
            {
                Native.GetWindowThreadProcessId(child, out uint cp);
                if (cp == proc.Pid) return true;
                Native.Proc cproc = Native.Process(cp);
                if (cproc.Path.Length > 0) { exe = cproc.Path; appId = cproc.AppId; }
                return false;
            }, 0);
        }
        // The title and class stay those of the frame window, even when exe and appId come from
        // the hosted child.
        return new(hwnd, proc.Pid, exe, Native.Title(hwnd), cls, appId);
    }

    /// <summary>A window the user may resize.</summary>
    public static bool Resizable(nint hwnd) => (Native.Style(hwnd) & WS_THICKFRAME) != 0;

    /// <summary>
    /// Covers the whole monitor and is either not maximised or has no frame.
    /// That is what playing a game full screen looks like.
    /// </summary>
    public static bool FullScreen(nint hwnd)
    {
        var mon = Monitors.Of(hwnd).Bounds;
        var w = Native.Visible(hwnd);
        // The visible frame must cover the monitor's full bounds; a window merely lying inside it
        // does not qualify.
        if (!mon.Inside(w)) return false;
        long st = Native.Style(hwnd);
        // A maximised window that still has a caption or sizing frame is an ordinary window.
        return !Native.IsZoomed(hwnd) || (st & (WS_CAPTION | WS_THICKFRAME)) == 0;
    }

    /// <summary>
    /// Who the user asked us to manage. With no sandbox file, everyone.
    /// Otherwise only the pids, window handles and program files the file
    /// lists; the file is re-read when it changes.
    /// </summary>
    static DateTime _sandboxStamp;
    /// <summary>
    /// TickCount64 milliseconds at the last look at the sandbox file.
    /// </summary>
    static long _sandboxChecked;

    static HashSet<uint> _sandboxPids = new();
    static HashSet<nint> _sandboxHwnds = new();
    static HashSet<string> _sandboxExes = new(StringComparer.OrdinalIgnoreCase);

    static bool Listed(nint hwnd, uint pid, string path)
    {
        var file = Paths.SandboxFile;
        if (file is null) return true;
        long now = Environment.TickCount64;
        // The file's time is read at most once per 150 ms; in between, the last parsed lists
        // answer.
        if (now - _sandboxChecked > 150)
        {
            _sandboxChecked = now;
            try
            {
                var stamp = File.GetLastWriteTimeUtc(file);
                if (stamp != _sandboxStamp)
                {
                    // Fresh sets are filled, then swapped in together, so a lookup never sees a
                    // half-read file.
                    var pids = new HashSet<uint>(); var hwnds = new HashSet<nint>();
                    var exes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // Each line must name the kind of id it is.
                    foreach (var line in File.ReadAllLines(file))
                    {
                        // A line with a second colon splits into three parts and is skipped, so
                        // "exe:C:\x.exe" never matches; exe entries must be bare file names.
                        var kv = line.Trim().Split(':');
                        if (kv.Length != 2) continue;
                        if (kv[0] == "pid" && uint.TryParse(kv[1], out uint p)) pids.Add(p);
                        if (kv[0] == "hwnd") hwnds.Add((nint)Convert.ToInt64(kv[1], 16));
                        if (kv[0] == "exe") exes.Add(kv[1]);
                    }
                    (_sandboxPids, _sandboxHwnds, _sandboxExes) = (pids, hwnds, exes);
                    // Recorded only after a full parse, so after a failure the file is read again
                    // at the next check.
                    _sandboxStamp = stamp;
                }
            }
            catch { (_sandboxPids, _sandboxHwnds) = (new HashSet<uint>(), new HashSet<nint>()); _sandboxExes.Clear(); }
        }
        // Any one match of pid, handle or file name is enough.
        return _sandboxPids.Contains(pid) || _sandboxHwnds.Contains(hwnd)
            || _sandboxExes.Contains(Path.GetFileName(path));
    }

    /// <summary>
    /// The whole reason for this type: one test, so that every place that acts
    /// on a window makes the same decision about it.
    /// </summary>
    public static Why Check(nint hwnd, Settings cfg)
    {
        // Cheap checks run first; the process lookup and sandbox file are reached only by likely
        // candidates.
        if (hwnd == 0 || !Native.IsWindow(hwnd) || !Native.IsWindowVisible(hwnd)) return Why.NotAWindow;

        long style = Native.Style(hwnd), ex = Native.ExStyle(hwnd);
        // Children (the Calculator's display pane, form fields) are not windows a person uses.
        if ((style & WS_CHILD) != 0) return Why.NotAWindow;

        _ = Native.GetWindowThreadProcessId(hwnd, out uint pid);
        // Our own windows are never managed.
        if (pid == (uint)Environment.ProcessId) return Why.System;
        if (SystemClasses.Contains(Native.ClassName(hwnd))) return Why.System;
        // A Windows 8 app left in the background is "visible" but has no surface.
        // Managing one produces a phantom zone that nothing is sitting in.
        if (Native.Cloaked(hwnd)) return Why.System;

        // tool windows, popups, menus, tooltips
        bool resizable = (style & WS_THICKFRAME) != 0;
        if ((ex & WS_EX_TOOLWINDOW) != 0 || (ex & WS_EX_NOACTIVATE) != 0)            return Why.Popup;
        // An owned window without the resizable bit counts as a popup.
        if (Native.GetWindow(hwnd, 4) != 0 && !resizable)                               return Why.Popup; // owned

        // WS_CAPTION is compared whole, so a window with only one of its bits fails that half.
        bool hasBorder = (style & WS_CAPTION) == WS_CAPTION || (style & 0x60000) != 0;
        if (!hasBorder && !resizable)  return Why.Popup;

        // Skipped for minimised windows, which would otherwise be judged by their minimised
        // position.
        if (!Native.IsIconic(hwnd) && FullScreen(hwnd)) return Why.FullScreen;   // games stay games

        var proc = ProcOf(hwnd);
        if (!Listed(hwnd, pid, proc.Path)) return Why.NotListed;

        // Only the file name is compared, ignoring case; an empty path never matches.
        if (cfg.Exclusions.Count > 0 && Path.GetFileName(proc.Path) is { Length: > 0 } f
            && cfg.Exclusions.Contains(f, StringComparer.OrdinalIgnoreCase))
            return Why.Excluded;

        // Elevated windows are skipped only while this process is not elevated itself.
        if (proc.Elevated && !Native.SelfElevated) return Why.Elevated;

        return Why.Ok;
    }

    public static List<nint> All(Settings cfg, bool includeMinimised = true)
    {
        var list = new List<nint>();
        Native.EnumWindows((h, _) =>
        {
            // Returning true keeps EnumWindows going through every top-level window.
            if (Check(h, cfg) == Why.Ok && (includeMinimised || !Native.IsIconic(h))) list.Add(h);
            return true;
        }, 0);
        return list;
    }
}

/// <remarks>
/// <paramref name="Got"/> is what the window is now; <paramref name="Exact"/>
/// is whether it is what was asked for; <paramref name="Note"/> says why not.
/// </remarks>
public sealed record Placed(Rect Asked, Rect Got, bool Exact, string Note);

public static class Placer
{
    /// <summary>
    /// Every Place call adds to Count; inexact results and failures add to InexactCount.
    /// </summary>
    public static long Count;
    public static long InexactCount;

    /// <param name="work">The monitor's working area - what a window may occupy.</param>
    public static Placed Place(nint hwnd, Rect target, Rect work)
    {
        Count++;
        // A window that has stopped answering messages cannot be moved.
        if (Native.IsHungAppWindow(hwnd))
            return Fail(target, Native.Visible(hwnd), "The app is not responding.");

        // A window minimised from maximised first comes back maximised, so
        // restore it up to twice.
        for (int i = 0; i < 2 && (Native.IsIconic(hwnd) || Native.IsZoomed(hwnd)); i++)
            _ = Native.ShowWindow(hwnd, 4); // SW_SHOWNOACTIVATE

        bool resizable = Win.Resizable(hwnd);
        // Fixed-size windows are only moved, never sized.
        bool moveOnly = !resizable;
        Rect asked = target, got = default;
        string why = "";
        // At most five tries; the loop ends as soon as the visible frame equals what was asked.
        for (int attempt = 0; attempt < 5; attempt++)
        {
            if (!Native.GetWindowRect(hwnd, out Rect outer)) return Fail(target, got, "The window has gone.");
            Rect frame = Native.Visible(hwnd);
            // GetWindowRect includes the invisible shadow; the visible frame does not.
            int dl = frame.L - outer.L, dt = frame.T - outer.T, dr = outer.R - frame.R, db = outer.B - frame.B;

            if (moveOnly)
            {
                // Recomputed from the current frame each try. A resizable window forced to move
                // only keeps its size at the target's corner; a fixed one is centred: target
                // (0,0,800,600), frame 400×300 gives (200,150,600,450).
                asked = resizable
                    ? Rect.Sized(target.L, target.T, frame.W, frame.H)
                    : Rect.Sized(target.Cx - frame.W / 2, target.Cy - frame.H / 2, frame.W, frame.H);
                asked = asked.ClampInto(work);   // never under the taskbar
            }

            // 0x200: SWP_NOOWNERZORDER
            uint flags = SWP_NOZORDER | SWP_NOACTIVATE | 0x200 | (moveOnly ? SWP_NOSIZE : 0);
            // SetWindowPos takes the outer rectangle, so the shadow margins are added back:
            // asked.L 100 with dl 7 sends x 93.
            if (!Native.SetWindowPos(hwnd, 0, asked.L - dl, asked.T - dt,
                                     asked.W + dl + dr, asked.H + dt + db, flags))
            {
                int err = Marshal.GetLastWin32Error();
                return Fail(target, Native.Visible(hwnd),
                            err == 5 ? "Windows refused: the app runs as administrator." : $"Windows refused (error {err}).");
            }
            got = Native.Visible(hwnd);
            if (got == asked) break;

            // The window could not be made as tall/wide as we asked.
            if (!moveOnly && (got.W != asked.W || got.H != asked.H))
            {
                // One size mismatch is retried; on the second the window keeps its own size and is
                // only moved.
                if (attempt >= 1) { moveOnly = true; why = !resizable ? "fixed size" : got.W > asked.W || got.H > asked.H ? "minimum size" : "the app chooses its own sizes"; }
            }
        }
        if (!resizable && why == "") why = "fixed size";
        // Compared with target, not asked, so a clamped or move-only placement is reported inexact
        // even when the move succeeded.
        bool exact = got == target;
        if (!exact) InexactCount++;
        return new Placed(target, got, exact, exact ? "" : why);
    }

    /// <summary>
    /// A failure also counts as inexact.
    /// </summary>
    static Placed Fail(Rect asked, Rect got, string note) { InexactCount++; return new Placed(asked, got, false, note); }

    /// <summary>Where <paramref name="window"/> would be if <paramref name="from"/> were <paramref name="to"/> instead.</summary>
    public static Rect Relative(Rect window, Rect from, Rect to)
    {
        // A zero-width source maps position to the destination's edge and width to the full
        // destination: L 500, W 400 in (0, 1000 wide) becomes L 2000, W 800 in (1000, 2000 wide).
        double fx = from.W == 0 ? 0 : (double)(window.L - from.L) / from.W;
        double fy = from.H == 0 ? 0 : (double)(window.T - from.T) / from.H;
        double fw = from.W == 0 ? 1 : (double)window.W / from.W;
        double fh = from.H == 0 ? 1 : (double)window.H / from.H;
        return Rect.Sized(to.L + (int)Math.Round(fx * to.W), to.T + (int)Math.Round(fy * to.H),
                          (int)Math.Round(fw * to.W), (int)Math.Round(fh * to.H));
    }
}
