using System.IO;
using System.Runtime.InteropServices;
using Mint;

namespace Twins.Core;

public static class Cleaner
{
    public static readonly string[] ActionNames =
        ["Moved to the Recycle Bin", "Moved to a folder", "Replaced with hard links"];

    private static List<DupFile> Marked(DupGroup g) => g.Files.Where(f => f.Selected).ToList();

    /// <summary>A hard link only makes sense between NTFS paths on the same drive.</summary>
    private static bool CanLink(DupFile file, DupFile keep)
    {
        var fromRoot = Path.GetPathRoot(file.Path);
        var toRoot = Path.GetPathRoot(keep.Path);
        return file.Id.Volume == keep.Id.Volume
            && string.Equals(fromRoot, toRoot, StringComparison.OrdinalIgnoreCase)
            && Native.FileSystem(file.Path).Equals("NTFS", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Rough total — items and bytes to clean up — before anything happens.</summary>
    public static CleanSummary Summarise(IEnumerable<DupGroup> groups, CleanAction action)
    {
        var s = new CleanSummary { Action = action };
        var folders = new Dictionary<string, (int Items, long Bytes)>(StringComparer.OrdinalIgnoreCase);
        foreach (var g in groups)
        {
            var marks = Marked(g);
            // Kept == 0 means nothing would survive, and Run skips such groups too. The First call
            // below depends on this guard.
            if (marks.Count == 0 || g.Kept == 0) continue;
            // Every mark in a similar group counts as unlinkable, and none of it goes into the
            // totals.
            if (action == CleanAction.HardLink && g.Similar) { s.CannotLink += marks.Count; continue; }
            var keep = g.Files.First(f => !f.Selected);
            bool countedGroup = false;
            foreach (var f in marks)
            {
                if (action == CleanAction.HardLink && !CanLink(f, keep)) { s.CannotLink++; continue; }
                s.Files++;
                s.Bytes += f.Size;
                // A missing folder leaves cur at (0, 0), so the first file gives (1, Size).
                folders.TryGetValue(f.Folder, out var cur);
                folders[f.Folder] = (cur.Items + 1, cur.Bytes + f.Size);
                countedGroup = true;
            }
            if (countedGroup) s.Groups++;
        }
        s.Folders = [.. folders.Select(kv => (kv.Key, kv.Value.Items, kv.Value.Bytes)).OrderByDescending(x => x.Bytes)];
        return s;
    }

    /// <summary>Nothing was changed since the scan — evaluated again immediately before every action.</summary>
    private static bool Unchanged(DupFile f)
    {
        try
        {
            var info = new FileInfo(f.Path);
            return info.Exists
                && info.Length == f.Size
                && info.LastWriteTimeUtc.ToFileTimeUtc() == f.Modified
                && (info.Attributes & NoFollow) == 0;   // a file that became a reparse point or cloud placeholder is no longer plain
        }
        catch { return false; }
    }

    /// <summary>
    /// Attribute bits that the FileAttributes enum does not name. Together with ReparsePoint and
    /// Offline, they mark files whose data may be fetched on open or read instead of being stored
    /// locally.
    /// </summary>
    private const FileAttributes RecallOnOpen = (FileAttributes)0x40000;
    private const FileAttributes RecallOnDataAccess = (FileAttributes)0x400000;

    private const FileAttributes NoFollow =
        FileAttributes.ReparsePoint | FileAttributes.Offline | RecallOnOpen | RecallOnDataAccess;

    public static CleanResult Run(ScanResult scan, IReadOnlyList<DupGroup> groups, CleanAction action,
        string dest, bool verifyBytes, Db db, Action<int, int, string>? progress = null, CancellationToken cancel = default)
    {
        var result = new CleanResult { Action = action };
        void SkipFile(DupFile f, string why) => result.Skipped.Add(new CleanSkip(f.Path, why));

        // 1. Decide what goes and prove it one last time. Nothing is touched in this phase.
        var doomed = new List<(DupFile File, DupFile Keep)>();
        if (action == CleanAction.Move)
        {
            dest = Walker.Normalise(dest);
            if (Skip.SystemLocation(dest) is not null)
                throw new InvalidOperationException(
                    "The folder to move files to is in a system location. Choose another folder.");
            Directory.CreateDirectory(dest);
        }

        int totalMarked = groups.Sum(g => g.SelectedCount), decided = 0;
        foreach (var g in groups)
        {
            var marks = Marked(g);
            if (marks.Count == 0) continue;

            // A group is only worth touching if a copy survives unchanged. Otherwise every
            // mark in it is void — deleting them all would destroy the group.
            var keep = g.Files.FirstOrDefault(f => !f.Selected && Unchanged(f));
            if (keep == null)
            {
                foreach (var f in marks)
                    SkipFile(f, "No unchanged copy of this file would be left, so nothing in its group was touched.");
                decided += marks.Count;
                continue;
            }

            foreach (var f in marks)
            {
                cancel.ThrowIfCancellationRequested();
                progress?.Invoke(++decided, totalMarked, $"Checking {f.Name}");

                if (Skip.SystemLocation(f.Path) is { } home)
                { SkipFile(f, $"It is in a system location ({home})."); continue; }
                if (!Unchanged(f))
                { SkipFile(f, "It has changed, moved or gone since the scan."); continue; }
                if (action == CleanAction.Move && Inside(f.Path, dest))
                { SkipFile(f, "It is already in the folder files are being moved to."); continue; }

                var id = Native.Identity(f.Path);
                var keepId = Native.Identity(keep.Path);
                if (id == null || keepId == null)
                { SkipFile(f, "Windows would not open it."); continue; }
                // Comparing identities catches a marked file that is already a hard link of the
                // kept copy. Removing it would free no space.
                if (id == keepId)
                { SkipFile(f, "It is now the same file as the copy being kept (a hard link), so there is nothing to remove."); continue; }

                if (action == CleanAction.HardLink)
                {
                    if (g.Similar) { SkipFile(f, "Similar photos are different files and cannot be hard links of each other."); continue; }
                    if (!CanLink(f, keep)) { SkipFile(f, "Hard links only work between files on the same NTFS drive."); continue; }
                }

                // Similar groups are never byte-compared, because their files are expected to
                // differ. A hard link always gets a byte check, since it makes the marked name
                // show the kept copy's content.
                if (!g.Similar && (verifyBytes || action == CleanAction.HardLink))
                {
                    try
                    {
                        if (!Finder.SameBytes(f.Path, keep.Path, cancel))
                        { SkipFile(f, "It is no longer identical to the copy being kept."); continue; }
                    }
                    catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                    { SkipFile(f, "It could not be read to compare it: " + e.Message); continue; }
                }

                doomed.Add((f, keep));
            }
        }

        // 2. Act on what is left.
        var records = new List<CleanupItem>();
        var removed = new List<DupFile>();

        switch (action)
        {
            case CleanAction.Recycle:
                // Bulk and in order — the Shell recycles in chunks, in list order.
                progress?.Invoke(totalMarked, totalMarked, "Moving to the Recycle Bin…");
                var outcomes = doomed.Count == 0
                    ? new List<Recycler.Outcome>()
                    : Recycler.SendAsync(doomed.Select(a => a.File.Path).ToList()).GetAwaiter().GetResult();
                // Paths are matched case-insensitively, the way Windows matches them. A path with
                // no outcome falls through to the skip below.
                var back = outcomes.ToDictionary(o => o.Path, StringComparer.OrdinalIgnoreCase);
                foreach (var (f, _) in doomed)
                {
                    if (back.TryGetValue(f.Path, out var o) && o.Recycled)
                    {
                        records.Add(new CleanupItem(0, f.Path, "Recycle Bin", f.Size, "recycled"));
                        removed.Add(f);
                    }
                    else SkipFile(f, o?.Message ?? "Windows did not move it.");
                }
                break;

            case CleanAction.Move:
                int done = 0;
                foreach (var (f, _) in doomed)
                {
                    cancel.ThrowIfCancellationRequested();
                    progress?.Invoke(++done, doomed.Count, $"Moving {f.Name}");
                    try
                    {
                        // ReplaceExisting would overwrite a different file someone put in our way.
                        // The dated folders mean two sources can map to the same destination
                        // — so each move claims a free name, and the same name is what it is given back under.
                        var target = Free(MovedPath(dest, f.Path));
                        // MovedPath can name nested folders under dest that do not exist yet.
                        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                        File.Move(f.Path, target);
                        records.Add(new CleanupItem(0, f.Path, target, f.Size, "moved"));
                        removed.Add(f);
                    }
                    catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                    { SkipFile(f, "It could not be moved: " + e.Message); }
                }
                break;

            case CleanAction.HardLink:
                int n = 0;
                foreach (var (f, keep) in doomed)
                {
                    cancel.ThrowIfCancellationRequested();
                    progress?.Invoke(++n, doomed.Count, $"Linking {f.Name}");
                    if (Link(f.Path, keep.Path) is { } why) { SkipFile(f, why); continue; }
                    records.Add(new CleanupItem(0, f.Path, keep.Path, f.Size, "linked"));
                    removed.Add(f);
                }
                break;
        }

        result.Done = records.Count;
        result.Bytes = records.Sum(i => i.Size);

        // Forget what is gone, so the window does not still claim it.
        foreach (var f in removed) f.Group.Files.Remove(f);
        foreach (var g in groups.Where(g => g.Files.Count < 2)) { scan.Groups.Remove(g); scan.SimilarGroups.Remove(g); }

        if (records.Count > 0 && db is not null)
        {
            try
            {
                // The dest is recorded only for moves. UndoMove later uses it as the boundary for
                // pruning empty folders.
                result.HistoryId = db.AddCleanup(action.ToString(), action == CleanAction.Move ? dest : "", records);
                // What it hashed is now either in the Recycle Bin, somewhere else, or no longer
                // named the same — running it again must not reuse it.
                db.ForgetHashes(records.Select(i => i.Source));
            }
            catch (Exception e) { Log.Write("History: " + e.Message); }
        }
        Log.Write($"Clean-up ({action}): {result.Done} files, {Fmt.Size(result.Bytes)}, {result.Skipped.Count} skipped.");
        return result;
    }

    private static bool Inside(string path, string folder)
        => path.StartsWith(folder.EndsWith('\\') ? folder : folder + "\\", StringComparison.OrdinalIgnoreCase);

    /// <summary>Keeps the whole folder tree under the move folder, so the files stay easy to find.</summary>
    public static string MovedPath(string dest, string source)
    {
        var root = Path.GetPathRoot(source) ?? "";            // "C:\" or "\\server\share"
        // A share's root has no closing separator, so the rest starts with one; a rooted rest
        // would make Combine drop dest.
        var rest = source[root.Length..].TrimStart('\\');
        // "C:\" gives the folder "C", and "\\server\share" gives "server\share". For example,
        // dest "D:\M" with source "C:\a\p.jpg" gives "D:\M\C\a\p.jpg".
        var driveFolder = root.StartsWith(@"\\") ? root.Trim('\\') : root.TrimEnd('\\').TrimEnd(':');
        return Path.Combine(dest, driveFolder, rest);
    }

    /// <summary>The first free path with this name — "p.jpg", then "p (2).jpg".</summary>
    private static string Free(string path)
    {
        // Directories count as taken too, since a move onto a folder name would fail.
        if (!File.Exists(path) && !Directory.Exists(path)) return path;
        var folder = Path.GetDirectoryName(path)!;
        var stem = Path.GetFileNameWithoutExtension(path);
        var ext = Path.GetExtension(path);
        // The loop has no upper bound and ends at the first name that is not taken.
        for (int i = 2; ; i++)
        {
            var candidate = Path.Combine(folder, $"{stem} ({i}){ext}");
            if (!File.Exists(candidate) && !Directory.Exists(candidate)) return candidate;
        }
    }

    /// <summary>
    /// Replaces <paramref name="file"/> with a hard link to <paramref name="keep"/> without there
    /// ever being a moment when the name points at nothing: the file is set aside under a temporary
    /// name, the link is made under the original name, then the set-aside copy is removed.
    /// </summary>
    private static string? Link(string file, string keep)
    {
        // The temporary name sits beside the file, so it stays on the same volume and the rename
        // cannot turn into a copy. Eight hex characters from a new Guid keep repeated runs from
        // colliding.
        var tmp = $"{file}.twins-{Guid.NewGuid().ToString("N")[..8]}.tmp";
        try { File.Move(file, tmp); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        { return "It is in use or protected: " + e.Message; }

        // The link takes the original name only after that name has been freed by the rename
        // above. If linking fails, the file is renamed back, so its name never ends up pointing at
        // nothing.
        if (!Native.CreateHardLinkW(Native.Long(file), Native.Long(keep), nint.Zero))
        {
            // This has to be read straight after the failed call, before File.Move can overwrite
            // the last error.
            int err = Marshal.GetLastWin32Error();
            try { File.Move(tmp, file); }
            catch (Exception e)
            { Log.Write($"Hard link: could not put {tmp} back as {file}: {e.Message}");
              return $"The link could not be made (error {err}) and the file is now named {Path.GetFileName(tmp)}."; }
            // Error 1142: the copy being kept already has as many hard links as the file system allows.
            return err == 1142
                ? "The copy being kept already has as many hard links as NTFS allows."
                : $"Windows could not make the link (error {err}). The file was left as it was.";
        }
        // From here the file exists as before. A stale temporary name is not data loss.
        try
        {
            var attr = File.GetAttributes(tmp);
            // File.Delete throws on a read-only file, so the flag is cleared first. After linking,
            // the set-aside copy is the only name left on the old data.
            if ((attr & FileAttributes.ReadOnly) != 0) File.SetAttributes(tmp, attr & ~FileAttributes.ReadOnly);
            File.Delete(tmp);
        }
        catch (Exception e) { Log.Write($"Hard link: {file} is linked, but the set-aside copy {tmp} could not be removed: {e.Message}"); }
        return null;
    }

    /// <summary>Puts back everything a move put away. Files that cannot go back stay in the move folder.</summary>
    public static (int Restored, List<CleanSkip> Left) UndoMove(Db db, CleanupRow cleanup)
    {
        int restored = 0;
        var left = new List<CleanSkip>();
        foreach (var item in db.CleanupItems(cleanup.Id))
        {
            // Only rows still marked "moved" are restored, so running undo again skips items
            // already put back.
            if (item.Status != "moved") continue;
            try
            {
                if (!File.Exists(item.Target)) { left.Add(new CleanSkip(item.Source, "It is no longer in the move folder.")); continue; }
                // An existing file at the old name is never overwritten. That item is left in
                // place instead.
                if (File.Exists(item.Source) || Directory.Exists(item.Source))
                { left.Add(new CleanSkip(item.Source, "Something else now has its old name, so it was left in the move folder.")); continue; }
                Directory.CreateDirectory(Path.GetDirectoryName(item.Source)!);
                File.Move(item.Target, item.Source);
                db.SetItemStatus(item.Id, "restored");
                restored++;
                // Pruning stops before cleanup.Dest itself, so the move folder always stays.
                RemoveEmptyFolders(Path.GetDirectoryName(item.Target)!, cleanup.Dest);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            { left.Add(new CleanSkip(item.Source, e.Message)); }
        }
        // The clean-up is marked undone only when every item went back. Otherwise a later undo can
        // retry what is left.
        if (left.Count == 0) db.MarkUndone(cleanup.Id);
        Log.Write($"Undo of clean-up {cleanup.Id}: {restored} restored, {left.Count} left.");
        return (restored, left);
    }

    private static void RemoveEmptyFolders(string? folder, string stopAt)
    {
        try
        {
            // Deletion goes upward only while each folder is empty and strictly inside stopAt.
            while (folder != null && folder.Length > stopAt.Length && Inside(folder, stopAt)
                   && !Directory.EnumerateFileSystemEntries(folder).Any())
            { Directory.Delete(folder); folder = Path.GetDirectoryName(folder); }
        }
        catch { /* not empty any more — leave it */ }
    }
}

public sealed class CleanupRow
{
    public long Id, Ts, Files, Bytes;
    public string Action = "", Dest = "";
    public long UndoneTs;
}

public sealed record CleanupItem(long Id, string Source, string Target, long Size, string Status);

/// <summary>What a clean-up would do, counted before it starts.</summary>
public sealed class CleanSummary
{
    public CleanAction Action;
    public int Files, Groups, CannotLink;
    public long Bytes;
    /// <summary>Each folder that loses files, the one losing the most bytes first.</summary>
    public List<(string Folder, int Items, long Bytes)> Folders = [];
}

/// <summary>What a clean-up did, and each file it left alone with the reason.</summary>
public sealed class CleanResult
{
    public CleanAction Action;
    public int Done;
    public long Bytes;
    public long HistoryId;
    public List<CleanSkip> Skipped = [];
}

public sealed record CleanSkip(string Path, string Reason);
