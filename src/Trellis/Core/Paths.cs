namespace Trellis.Core;

/// <summary>
/// Where Trellis keeps its files, and the start options that narrow what it acts on.
/// </summary>
public static class Paths
{
    private static string? _data;

    /// <summary>
    /// The data folder: Trellis under the user's local application data, unless a start option
    /// names another.
    /// </summary>
    public static string Data => _data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trellis");

    /// <summary>The data folder was named by a start option, so this is not the installed copy's data.</summary>
    public static bool Overridden => _data is not null;

    public static void Override(string folder) => _data = Path.GetFullPath(folder);

    public static string DbFile => Path.Combine(Data, "trellis.db");

    public static void EnsureDataDir() => Directory.CreateDirectory(Data);

    /// <summary>
    /// A file listing the only windows to manage (pid:, hwnd: and exe: lines). Null manages every
    /// window.
    /// </summary>
    public static string? SandboxFile { get; set; }

    /// <summary>While dragging, the point just inside the title bar stands in for the pointer.</summary>
    public static bool TestPointer { get; set; }
}
