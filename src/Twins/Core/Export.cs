using System.IO;
using System.Text;

namespace Twins.Core;

public static class Export
{
    /// <summary>
    /// The groups and their files as CSV, one row per file, for a spreadsheet. Returns the rows
    /// written, not counting the header.
    /// </summary>
    public static int Groups(IEnumerable<DupGroup> groups, string file)
    {
        int rows = 0;
        // UTF-8 with its byte order mark, so a spreadsheet reads the names right.
        using var w = new StreamWriter(file, false, new UTF8Encoding(true));
        w.WriteLine("Group,State,Path,Size,Modified,Kind,Match,Hash");
        foreach (var g in groups)
            foreach (var f in g.Files)
            {
                w.WriteLine(string.Join(",", g.Id, f.StateText, Quote(f.Path), f.Size,
                                        Fmt.Date(f.Modified, "yyyy-MM-dd HH:mm:ss"), f.Kind,
                                        Quote(f.Match), g.HashHex));
                rows++;
            }
        return rows;
    }

    private static string Quote(string s) =>
        s.IndexOfAny([',', '"', '\n', '\r']) < 0 ? s : '"' + s.Replace("\"", "\"\"") + '"';
}
