namespace Twins.Core;

/// <summary>
/// Text for people. Times are UTC file times (100 ns ticks since 1601), the form the walk reads
/// from the disk and the store keeps.
/// </summary>
public static class Fmt
{
    private static readonly string[] Units = ["bytes", "KB", "MB", "GB", "TB", "PB"];

    public static long Now => DateTime.UtcNow.ToFileTimeUtc();

    public static DateTime Local(long fileTime) => DateTime.FromFileTimeUtc(fileTime).ToLocalTime();

    public static string Date(long fileTime, string format) => Local(fileTime).ToString(format);

    /// <summary>Powers of 1024, as the size boxes count a megabyte.</summary>
    public static string Size(long bytes)
    {
        double v = bytes;
        int unit = 0;
        while (Math.Abs(v) >= 1024 && unit < Units.Length - 1) { v /= 1024; unit++; }
        return (unit == 0 ? v.ToString("N0") : v.ToString(Math.Abs(v) < 10 ? "0.#" : "N0")) + " " + Units[unit];
    }

    public static string Count(long n, string one, string many) => $"{n:N0} {(n == 1 ? one : many)}";

    public static string Span(double seconds)
    {
        var t = TimeSpan.FromSeconds(seconds);
        if (t.TotalMinutes < 1) return $"{seconds:0.#} s";
        if (t.TotalHours < 1) return $"{t.Minutes} min {t.Seconds} s";
        return $"{(int)t.TotalHours} h {t.Minutes} min";
    }
}
