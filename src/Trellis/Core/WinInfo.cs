namespace Trellis.Core;

/// <summary>
/// A window and the program behind it. For a Store app, Exe and AppId are those of the hosted
/// app, while Title and Class stay those of its frame window.
/// </summary>
public sealed record WinInfo(nint Hwnd, uint Pid, string Exe, string Title, string Class, string? AppId)
{
    /// <summary>Only the file part of Exe, e.g. "C:\Tools\app.exe" gives "app.exe".</summary>
    public string ExeName => Path.GetFileName(Exe);
}
