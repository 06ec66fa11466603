using System.IO;
using System.Net.Http;
using Mint.Client;
using Trellis.Core;

namespace Trellis;

public static class Program
{
    const int NeedsLicence = 2;
    const int NotRunning = 3;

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
