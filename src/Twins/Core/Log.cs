using System.IO;

namespace Twins.Core;

/// <summary>A plain text log in the data folder. Writing to it never throws.</summary>
public static class Log
{
    private static readonly object _gate = new();

    public static void Write(string text)
    {
        try
        {
            lock (_gate)
            {
                Paths.EnsureDataDir();
                File.AppendAllText(Path.Combine(Paths.DataDir, "twins.log"),
                                   $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {text}{Environment.NewLine}");
            }
        }
        catch { /* a log that cannot be written must not stop the work it describes */ }
    }
}
