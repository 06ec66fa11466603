using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Trellis.Core;

namespace Trellis;

/// <summary>The WPF application: the resources in App.xaml, the engine, and the ways to end.</summary>
public partial class App : Application
{
    /// <summary>The one engine, created by Program on the UI thread.</summary>
    public static Engine Engine { get; set; } = null!;

    /// <summary>
    /// The windows are drawn with no engine behind them, so the status line reads as active
    /// rather than starting. Nothing in this copy of Trellis sets it.
    /// </summary>
    public static bool Rendering { get; set; }

    /// <summary>Lets the main window close for good, and ends the app.</summary>
    public static void Quit()
    {
        if (Current.MainWindow is MainWindow window) window.Quitting = true;
        Current.Shutdown();
    }

    /// <summary>
    /// Starts this program again as administrator, with the same options, then quits; the new
    /// copy waits for this one to end. A refused permission prompt leaves this copy running.
    /// </summary>
    public static void RestartElevated()
    {
        var start = new ProcessStartInfo(Environment.ProcessPath!) { UseShellExecute = true, Verb = "runas" };
        foreach (var arg in (string[])["--after", Environment.ProcessId.ToString(), .. Program.Options])
            start.ArgumentList.Add(arg);
        try { Process.Start(start)?.Dispose(); }
        catch (Win32Exception ex) { Log.Write("Restart as administrator: " + ex.Message); return; }
        Quit();
    }

    /// <summary>Quits so that an update's installer can replace the program's files.</summary>
    public static void QuitForUpdate()
    {
        Log.Write("Quitting for an update.");
        Quit();
    }
}
