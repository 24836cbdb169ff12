using System.IO;

namespace Twins.Core;

/// <summary>
/// Where the engine keeps its data: a Twins folder in the user's local application data, read
/// afresh on each call.
/// </summary>
public static class Paths
{
    public static string DataDir =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                               Environment.SpecialFolderOption.DoNotVerify), "Twins");

    public static string DbFile => Path.Combine(DataDir, "twins.db");

    public static void EnsureDataDir() => Directory.CreateDirectory(DataDir);
}
