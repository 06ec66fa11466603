namespace Trellis.Core;

public static class Log
{
    private static readonly object Gate = new();

    /// <summary>
    /// Appends a time-stamped line to trellis.log in the data folder. A failed write is ignored:
    /// the log is an aid, and the callers are often already handling an error.
    /// </summary>
    public static void Write(string text)
    {
        try
        {
            lock (Gate)
            {
                Paths.EnsureDataDir();
                File.AppendAllText(Path.Combine(Paths.Data, "trellis.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}  {text}{Environment.NewLine}");
            }
        }
        catch { }
    }
}
