using System.IO;
using System.Text.RegularExpressions;

namespace Twins.Core;

/// <summary>Marks the extra copies of each group, keeping the one the rules choose.</summary>
public static partial class AutoSelect
{
    /// <summary>"Copy of x", "x - Copy", "x - Copy (2)", "x (3)" and "x copy": names a copy gets.</summary>
    [GeneratedRegex(@"^copy of |( - copy| copy)( \(\d+\))?$| \(\d+\)$", RegexOptions.IgnoreCase)]
    private static partial Regex CopyName();

    /// <summary>
    /// The rules are applied in the order of their flags, each later one breaking the ties of
    /// those before; the first path is kept when all tie. With the preferred-folder rule a group
    /// with no copy in that folder is left alone. Returns the number of groups marked.
    /// </summary>
    public static int Apply(IEnumerable<DupGroup> groups, Rule rules, string preferredFolder)
    {
        var folder = preferredFolder.TrimEnd('\\') + '\\';
        int marked = 0;
        foreach (var g in groups)
        {
            IEnumerable<DupFile> pick = g.Files;
            if (rules.HasFlag(Rule.PreferredFolder))
            {
                pick = pick.Where(f => f.Path.StartsWith(folder, StringComparison.OrdinalIgnoreCase));
                if (!pick.Any()) continue;
            }
            var order = pick.OrderBy(_ => 0);
            if (rules.HasFlag(Rule.OriginalName))
                order = order.ThenBy(f => CopyMarks(Path.GetFileNameWithoutExtension(f.Path)));
            if (rules.HasFlag(Rule.Newest)) order = order.ThenByDescending(f => f.Modified);
            if (rules.HasFlag(Rule.Oldest)) order = order.ThenBy(f => f.Modified);
            if (rules.HasFlag(Rule.ShortestPath)) order = order.ThenBy(f => f.Path.Length);

            var keep = order.First();
            keep.TrySelect(false);
            foreach (var f in g.Files)
                if (f != keep) f.TrySelect(true);
            marked++;
        }
        return marked;
    }

    /// <summary>How many copy marks the name carries: "Album (2019) - Copy" has two, "Album (2019)" one.</summary>
    private static int CopyMarks(string name)
    {
        int marks = 0;
        for (Match m; (m = CopyName().Match(name)).Success; marks++)
            name = name.Remove(m.Index, m.Length);
        return marks;
    }

    /// <summary>Marks every copy; the guard on the last kept copy leaves one in each group.</summary>
    public static void SelectAll(IEnumerable<DupGroup> groups)
    {
        foreach (var g in groups)
            foreach (var f in g.Files)
                f.TrySelect(true);
    }
}
