using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;
using Mint.Client;
using Trellis.Core;
using Trellis.Ui;

namespace Trellis;

public static class Program
{
    const int NeedsLicence = 2;
    const int NotRunning = 3;

    /// <summary>The first words of the commands that Engine.Command answers.</summary>
    static readonly string[] Verbs = ["status", "quit", "layout-gap", "do", "snap", "size", "check", "windows", "layout",
        "workspace", "save-workspace", "pause", "resume", "rule", "set", "exclude", "include", "reload"];

    /// <summary>What Engine.Command answers when it will not act for want of a licence.</summary>
    const string Refused = "refused: no licence";

    /// <summary>
    /// The options that set up this copy (data folder, sandbox, test pointer), to start it again
    /// with; its paths are full, as the copy started again may run in another folder.
    /// </summary>
    public static string[] Options { get; private set; } = [];

    /// <summary>From a later start to the running copy: a command, or none to show the window.</summary>
    internal sealed record Request(string? Pretend, string[] Args);

    /// <summary>
    /// Trellis [--data folder] [--sandbox file] [--test-pointer] [--tray] [--pretend profile] [--out file] [--hwnd handle] [command ...]
    /// <para>
    /// A command goes to the running copy, which answers it; --out also writes the answer to a
    /// file. A plain start while a copy runs shows that copy's window. Otherwise this becomes the
    /// running copy, hidden with --tray.
    /// </para>
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        var rest = args.ToList();
        var options = new List<string>();
        string? Take(string option, bool keep = false)
        {
            var i = rest.IndexOf(option);
            if (i < 0 || i + 1 >= rest.Count) return null;
            var value = rest[i + 1];
            rest.RemoveRange(i, 2);
            // The kept options name a file or folder, read later from wherever this copy runs.
            if (keep) options.AddRange([option, value = Path.GetFullPath(value)]);
            return value;
        }

        // Given by RestartElevated: the copy that asked for this one has to end first.
        if (Take("--after") is { } after) WaitFor(after);
        if (Take("--data", true) is { } data) Paths.Override(data);
        Paths.SandboxFile = Take("--sandbox", true);
        if (Paths.TestPointer = rest.Remove("--test-pointer")) options.Add("--test-pointer");
        var tray = rest.Remove("--tray");
        var pretend = Take("--pretend");
        var output = Take("--out");
        // Engine.Command takes --hwnd anywhere, so it may also come before the command's name.
        var hwnd = Take("--hwnd");
        Options = [.. options];

        // One running copy per data folder, found by this name.
        var name = "Trellis-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Paths.Data.ToLowerInvariant())))[..16];
        if (rest.Count > 0 && Verbs.Contains(rest[0]))
        {
            var reply = Send(name, new Request(pretend, hwnd is null ? [.. rest] : [.. rest, "--hwnd", hwnd]));
            return reply is null
                ? Answer("Trellis is not running.", output, NotRunning)
                : Answer(reply, output, reply == Refused ? NeedsLicence : 0);
        }

        using var instance = Open(@"Local\" + name);
        if (instance is null || !Own(instance))
        {
            Send(name, new Request(pretend, []));
            return 0;
        }
        return Run(name, pretend, tray);
    }

    /// <summary>The copies' mutex, or null when a copy running as administrator holds one this user may not open.</summary>
    static Mutex? Open(string name)
    {
        try { return new Mutex(false, name); }
        catch (UnauthorizedAccessException) { return null; }
    }

    static bool Own(Mutex instance)
    {
        try { return instance.WaitOne(0); }
        catch (AbandonedMutexException) { return true; }
    }

    static void WaitFor(string pid)
    {
        try
        {
            using var process = Process.GetProcessById(int.Parse(pid));
            process.WaitForExit(10_000);
        }
        catch (ArgumentException) { } // it has ended already
    }

    /// <summary>The running copy: licence, app, data, the engine and its shell, the command pipe, the window.</summary>
    static int Run(string name, string? pretend, bool tray)
    {
        Monitors.Pretend = pretend is "" ? null : pretend;
        // Licensing raises Changed through the context it starts on, which is the UI thread's.
        SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
        Licensing.Start(new MintClient());
        var app = new App();
        app.InitializeComponent();
        var db = new Db();
        Kit.ApplyTheme(db.Settings.Theme);

        var engine = App.Engine = new Engine(db) { Allowed = () => Licensing.Full };
        Licensing.Changed += () => app.Dispatcher.BeginInvoke(() => engine.Apply());
        var overlay = new ZoneOverlay();
        var osd = new Osd();
        MainWindow window = null!;
        engine.ShowZones = overlay.Show;
        engine.HideZones = overlay.HideNow;
        engine.Say = text => { if (engine.Cfg.ShowMessages) osd.Say(text); };
        engine.PickWorkspace = () => new WorkspacePicker(db.Workspaces(), w => engine.OpenWorkspace(w.Id)).Show();
        engine.OpenEditor = () => Bring(window, "Zones");
        engine.AskSaveWorkspace = () =>
        {
            if (Ux.Ask("Save a workspace", "A name for the arrangement of the open windows:") is not { } named) return;
            engine.Capture(named);
            engine.HotkeysChanged();
        };
        engine.QuitRequested = App.Quit;

        SettingsPage.AutostartFirstRun();
        engine.Apply();
        // Drawn once unseen, so the first drag shows its zones at once.
        if (engine.Running) overlay.Rehearse(Monitors.Primary, engine.RectsOf(Monitors.Primary));
        window = new MainWindow();
        app.MainWindow = window;
        Listen(name, window);
        if (!tray) window.Show();
        return app.Run();
    }

    static void Bring(MainWindow window, string? page = null)
    {
        window.Show();
        if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
        window.Activate();
        if (page is not null) window.Go(page);
    }

    /// <summary>Answers later starts, one at a time, on a thread of its own; the work runs on the UI thread.</summary>
    static void Listen(string name, MainWindow window)
    {
        // The user's own pipe, so a copy running as administrator still hears a normal start.
        var security = new PipeSecurity();
        security.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User!, PipeAccessRights.FullControl, AccessControlType.Allow));
        new Thread(() =>
        {
            while (true)
            {
                try
                {
                    using var pipe = NamedPipeServerStreamAcl.Create(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, security);
                    pipe.WaitForConnection();
                    using var reader = new StreamReader(pipe);
                    using var writer = new StreamWriter(pipe) { AutoFlush = true };
                    if (JsonSerializer.Deserialize<Request>(reader.ReadLine() ?? "null") is not { } request) continue;
                    writer.WriteLine(JsonSerializer.Serialize(window.Dispatcher.Invoke(() => Handle(request, window))));
                }
                catch (Exception ex) { Log.Write("Command pipe: " + ex.Message); }
            }
        }) { IsBackground = true, Name = "Trellis commands" }.Start();
    }

    static string Handle(Request request, MainWindow window)
    {
        try
        {
            // A rehearsed display change, as if the displays had just been changed; an empty
            // profile ends the rehearsal. A stopped engine takes it when it starts.
            if (request.Pretend is { } profile)
            {
                Monitors.Pretend = profile is "" ? null : profile;
                if (App.Engine.Running) App.Engine.DisplayChanged();
            }
            if (request.Args.Length > 0) return App.Engine.Command(request.Args);
            if (request.Pretend is null) Bring(window);
            return "";
        }
        catch (Exception ex) { return "error: " + ex.Message; }
    }

    /// <summary>Passes a request to the running copy and returns its answer, or null when no copy answers.</summary>
    static string? Send(string name, Request request)
    {
        try
        {
            using var pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut);
            pipe.Connect(2000);
            using var reader = new StreamReader(pipe);
            using var writer = new StreamWriter(pipe) { AutoFlush = true };
            writer.WriteLine(JsonSerializer.Serialize(request));
            return JsonSerializer.Deserialize<string>(reader.ReadLine() ?? "null");
        }
        catch (Exception ex) when (ex is TimeoutException or IOException) { return null; }
    }

    /// <summary>
    /// Writes the text to stdout and optionally to a file; write errors are ignored so the exit
    /// code is always returned.
    /// </summary>
    static int Answer(string text, string? file, int code)
    {
        try
        {
            Console.Out.WriteLine(text);
            if (file != null)
                File.WriteAllText(file, text);
        }
        catch { }
        return code;
    }
}
