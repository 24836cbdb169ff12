/*
 * Sums files and bytes per folder, counting each file in every folder above it. It also finds
 * pairs of folders whose contents duplicate each other, and marks one side of such a pair for
 * removal. Find reads each scan group's copies and the FolderTotals that Totals produces, so
 * Totals must be run first. KeepSide changes marks only through DupFile.TrySelect.
 */
using System.IO;

namespace Twins.Core
{
    public static class FolderPairs
    {
        /// <summary>
        /// How many files and bytes each folder holds, with everything under it counted too.
        /// </summary>
        public static Dictionary<string, (int Files, long Bytes)> Totals(IEnumerable<FileItem> files)
        {
            // Keyed by Dir reference, since Dir does not override equality. Entries with the same
            // path meet again in the string-keyed dictionary below.
            var own = new Dictionary<Dir, (int Files, long Bytes)>();
            foreach (var f in files)
            {
                own.TryGetValue(f.Dir, out var t);
                own[f.Dir] = (t.Files + 1, t.Bytes + f.Size);
            }

            var up = new Dictionary<string, (int Files, long Bytes)>(StringComparer.OrdinalIgnoreCase);
            foreach (var (d, (n, b)) in own)
            {
                // GetDirectoryName returns null past the root. A file of 10 bytes in C:\a\b adds
                // (1, 10) to C:\a\b, C:\a and C:\.
                for (string? p = d.Path; p is not null; p = Path.GetDirectoryName(p))
                {
                    up.TryGetValue(p, out var t);
                    up[p] = (t.Files + n, t.Bytes + b);
                }
            }

            return up;
        }

        /// <summary>
        /// Which folders duplicate each other. Each pair of copies is counted from their own
        /// folders upward, for as long as the folder names still match.
        /// </summary>
        public static List<FolderPair> Find(ScanResult scan, int minShared = 2)
        {
            var pairs = new Dictionary<(string, string), FolderPair>();
            // Stops a file that meets the same pair through several copy pairs from being counted
            // twice in SharedA or SharedB.
            var seen = new HashSet<(FolderPair P, DupFile F)>();

            foreach (var g in scan.Groups)
            {
                var copies = g.Files;
                for (int i = 0; i < copies.Count; i++)
                for (int j = i + 1; j < copies.Count; j++)
                {
                    string a = copies[i].Folder, b = copies[j].Folder;
                    // Copies in the same folder, or where one folder holds the other, form no
                    // pair.
                    while (a is not null && b is not null && !a.Equals(b, StringComparison.OrdinalIgnoreCase)
                           && !Nested(a, b))
                    {
                        (string A, string B, DupFile FromA, DupFile FromB)
                            = string.Compare(a, b, StringComparison.OrdinalIgnoreCase) < 0
                            ? (a, b, copies[i], copies[j])
                            : (b, a, copies[j], copies[i]);
                        {
                            // The pair is keyed by its lower-cased names in sorted order, so A/B
                            // and B/A share one entry.
                            if (!pairs.TryGetValue((A.ToLowerInvariant(), B.ToLowerInvariant()),
                                                   out var p))
                            {
                                p = new FolderPair { A = A, B = B };
                                p.FilesA = scan.FolderTotals.GetValueOrDefault(A).Files;
                                p.FilesB = scan.FolderTotals.GetValueOrDefault(B).Files;
                                pairs[(A.ToLowerInvariant(), B.ToLowerInvariant())] = p;
                            }
                            if (seen.Add((p, FromA)))
                                p.SharedA++;
                            if (seen.Add((p, FromB)))
                                p.SharedB++;
                            // All copy pairs of one group are handled before the next group
                            // starts. Checking only the last entry therefore adds each group, and
                            // its bytes, once per folder pair.
                            if (p.Groups.Count == 0 || p.Groups[^1] != g)
                            {
                                p.Groups.Add(g);
                                p.SharedBytes += copies[i].Size;
                            }

                            // Climb while the folder names match. Stop at the first level that fails.
                            if (!Path.GetFileName(a).Equals(Path.GetFileName(b),
                                                            StringComparison.OrdinalIgnoreCase))
                                break;
                        }
                        a = Path.GetDirectoryName(a)!;
                        b = Path.GetDirectoryName(b)!;
                    }
                }
            }

            // Only pairs sharing at least minShared groups can take a child pair's place below.
            var byKey = pairs.Values.Where(p => p.Groups.Count >= minShared)
                             .ToDictionary(p => (p.A.ToLowerInvariant(), p.B.ToLowerInvariant()));

            return pairs.Values.Where(p => p.Groups.Count >= minShared)
                        .Where(p =>
                        {
                            // A pair whose parent folders pair up nearly as closely is left to the parent pair
                            string? pa = Path.GetDirectoryName(p.A), pb = Path.GetDirectoryName(p.B);
                            // A pair at a root has no parent pair and is kept.
                            if (pa is null || pb is null) return true;

                            var k = string.Compare(pa, pb, StringComparison.OrdinalIgnoreCase) < 0
                                ? (pa.ToLowerInvariant(), pb.ToLowerInvariant())
                                : (pb.ToLowerInvariant(), pa.ToLowerInvariant());

                            // A child at 100 is dropped when its parent pair is at 85 or more (0.8
                            // × 100 = 80). It stays when the parent is below 80 or falls short of
                            // minShared.
                            return !byKey.TryGetValue(k, out var q) || q.Percent < p.Percent * .8;
                        })
                        .OrderByDescending(p => p.SharedBytes).ToList();
        }

        /// <summary>
        /// The added backslash stops C:\ab from counting as inside C:\a.
        /// </summary>
        static bool Nested(string a, string b) =>
            a.StartsWith(b.EndsWith('\\') ? b : b + "\\", StringComparison.OrdinalIgnoreCase) ||
            b.StartsWith(a.EndsWith('\\') ? a : a + "\\", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A path equal to the folder itself is not under it.
        /// </summary>
        static bool Under(string path, string folder) =>
            path.StartsWith(folder.EndsWith('\\') ? folder : folder + "\\",
                            StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Marks every copy under <paramref name="remove"/> and unmarks the ones under
        /// <paramref name="keep"/> – and only in groups that have a copy under
        /// <paramref name="keep"/>.
        /// </summary>
        public static int KeepSide(FolderPair pair, string keep, string remove)
        {
            int n = 0;
            foreach (var g in pair.Groups)
            {
                if (!g.Files.Any(f => Under(f.Path, keep)))
                    continue;

                // Unmarking the kept side first raises Kept. Otherwise TrySelect could refuse a
                // mark because the group looked down to its last kept copy.
                foreach (var f in g.Files)
                    if (Under(f.Path, keep))
                        f.TrySelect(false);

                foreach (var f in g.Files)
                    if (Under(f.Path, remove) && !f.Selected && f.TrySelect(true))
                        n++;
            }
            return n;
        }
    }
}
