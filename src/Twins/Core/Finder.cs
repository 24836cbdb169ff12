using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;

namespace Twins.Core;

public static partial class Finder
{
    public const int Block = 65536;
    private const int ReadSize = 1 << 20;

    public static ScanResult Run(ScanOptions options, Db? cache, ScanProgress p,
        Pause pause, CancellationToken cancel)
    {
        var result = new ScanResult { Options = options };
        var touched = new ConcurrentBag<FileItem>();

        try
        {
            // The folder walk.

            p.Stage = "Listing files";
            var files = Walker.Run(options, p, pause, cancel);

            // The first sieve. Only files whose size is exact take part, and a
            // size that no other file has rules a file out. The exact list is
            // kept for the folder totals.

            p.Stage = "Grouping by size";
            var exact = files.Where(f => f.Exact).ToList();
            var bySize = exact.GroupBy(f => f.Size)
                              .Where(g => g.Count() > 1)
                              .SelectMany(g => g)
                              .ToList();

            // Paths that lead to one and the same file on the disk are folded
            // into one. A file whose identity cannot be read is left out.

            p.Stage = "Checking for hard links";
            Each(bySize, 8, f =>
            {
                if (Native.Identity(f.Path) is { } id) f.Id = id;
                else Interlocked.Increment(ref p.Unreadable);
            }, pause, cancel);

            List<FileItem> survivors = FoldLinks(bySize.Where(f => f.Id.Known), result);
            // Folding links can leave a size with just one file in it, so the size sieve runs
            // again.
            survivors = survivors.GroupBy(f => f.Size)
                                 .Where(g => g.Count() > 1)
                                 .SelectMany(g => g)
                                 .ToList();
            Interlocked.Exchange(ref p.Candidates, survivors.Count);

            if (cache != null)
            {
                // Photos are loaded as well, because the similar-photo pass reuses their cached
                // fingerprints even when their size is unique.
                var wanted = new HashSet<FileItem>(survivors);
                foreach (FileItem f in files)
                    if (f.Photo) wanted.Add(f);
                cache.LoadHashes(wanted);
            }

            // The cuts. The first and last block are read for each file that
            // still shares its size with another, unless the cache had them.

            p.Stage = "Comparing the first and last block";
            var disks = new Disks();
            List<FileItem> unread = survivors.Where(f => !f.Partial.HasValue).ToList();
            // Every survivor that already has a partial hash came from the cache.
            Interlocked.Add(ref p.CacheHits, survivors.Count - unread.Count);

            disks.Each(unread, 8, f =>
            {
                p.Current = f.Path;
                try
                {
                    HashEnds(f);
                    f.Dirty = true;
                    touched.Add(f);
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                    Interlocked.Increment(ref p.Unreadable);
                }
            }, pause, cancel);

            // Files are grouped by size and end hash together, so two files only go on to the full
            // read when both match; the size in the key keeps equal hashes of different lengths
            // apart.
            List<FileItem> full = survivors
                .Where(f => f.Partial.HasValue)
                .GroupBy(f => (f.Size, f.Partial!.Value))
                .Where(g => g.Count() > 1)
                .SelectMany(g => g)
                .ToList();

            // Where the end cut already proves the two are not the same, the
            // whole file does not need to be read.

            p.Stage = "Comparing whole files";
            var seen = new ConcurrentDictionary<(long, Hash), int>();
            var job = new List<FileItem>();
            foreach (FileItem f in full)
            {
                // A file whose full hash is already known, from the cache or from a file of up to
                // two blocks, is counted at once and not read again.
                if (f.Full.HasValue) Tally(f);
                else job.Add(f);
            }
            Interlocked.Exchange(ref p.BytesToHash, job.Sum(f => f.Size));

            disks.Each(job, 4, f =>
            {
                p.Current = f.Path;
                try
                {
                    f.Full = HashAll(f.Path, f.Size, n => Interlocked.Add(ref p.HashedBytes, n),
                                     pause, cancel);
                    f.Dirty = true;
                    touched.Add(f);
                    Interlocked.Increment(ref p.Hashed);
                    Tally(f);
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                    Interlocked.Increment(ref p.Unreadable);
                }
            }, pause, cancel);

            // The groups. Files with the same size and full hash form one
            // group, and the groups that waste the most come first.

            int n = 0;
            foreach (var grp in full.Where(f => f.Full.HasValue)
                                    .GroupBy(f => (f.Size, f.Full!.Value))
                                    .Where(g => g.Count() > 1))
            {
                var g = new DupGroup { Id = ++n, HashHex = grp.Key.Item2.Hex };
                // The files in a group are sorted by path ignoring case, so Files[0] is the same
                // file each time.
                foreach (FileItem f in grp.OrderBy(f => f.Path, StringComparer.OrdinalIgnoreCase))
                    g.Files.Add(ToDup(g, f));
                result.Groups.Add(g);
            }
            // Ties in wasted space are ordered by the first path, so the order is the same on
            // every scan.
            result.Groups = result.Groups.OrderByDescending(g => g.Wasted)
                                         .ThenBy(g => g.Files[0].Path,
                                                 StringComparer.OrdinalIgnoreCase)
                                         .ToList();

            if (options.Similar)
            {
                // Which is slow, because it reads every picture that was not
                // in the cache this time.

                p.Stage = "Looking at photos";
                var photos = files.Where(f => f.Photo).ToList();
                var todo = photos.Where(f => !f.PHash.HasValue).ToList();
                Interlocked.Exchange(ref p.PhotosTotal, todo.Count);
                // One core is left free for the interface, with at least two and at most eight
                // workers.
                Each(todo, Math.Clamp(Environment.ProcessorCount - 1, 2, 8), f =>
                {
                    p.Current = f.Path;
                    if (Similar.Fingerprint(f.Path) is var (ph, dh, rgb, w, h))
                    {
                        f.PHash = ph; f.DHash = dh; f.Rgb = rgb; f.PixelW = w; f.PixelH = h;
                        f.Dirty = true;
                        touched.Add(f);
                    }
                    else Interlocked.Increment(ref p.PhotosFailed);
                    Interlocked.Increment(ref p.PhotosDone);
                }, pause, cancel);
                result.Photos = photos.Where(f => f.PHash.HasValue).ToList();
                result.PhotosFailed = p.PhotosFailed;

                p.Stage = "Grouping similar photos";
                result.SimilarGroups = Similar.Cluster(result.Photos,
                                                       options.SimilarityPct, cancel);
            }

            result.FolderTotals = FolderPairs.Totals(exact);
            result.Files = files.Count;
            result.Candidates = Interlocked.Read(ref p.Candidates);
            result.Folders = p.Folders; result.HashedBytes = p.HashedBytes;
            result.CacheHits = p.CacheHits; result.Hashed = p.Hashed;
            result.SkippedLinks = p.SkippedLinks; result.SkippedCloud = p.SkippedCloud;
            result.SkippedSystem = p.SkippedSystem; result.SkippedExcluded = p.SkippedExcluded;
            result.Denied = p.Denied; result.Unreadable = p.Unreadable;
            result.Notes = new List<string>(p.Notes);
            result.Seconds = p.Clock.Elapsed.TotalSeconds;
            p.Stage = "Done";
            return result;

            void Tally(FileItem f)
            {
                // The first file with a given size and full hash only opens the count; each later
                // one is a duplicate whose size could be freed. Three equal files of 10 bytes give
                // two dupes and 20 reclaimable bytes.
                if (seen.AddOrUpdate((f.Size, f.Full!.Value), 1, (_, n) => n + 1) < 2) return;
                Interlocked.Increment(ref p.Dupes);
                Interlocked.Add(ref p.Reclaimable, f.Size);
            }
        }
        finally
        {
            // This runs when the scan is cancelled too, so the hashes that
            // were worked out are kept in the cache.

            try
            {
                // Distinct drops a file that was added twice, once for its ends and once for its
                // full hash.
                if (cache != null && !touched.IsEmpty)
                    cache.SaveHashes(touched.Distinct().ToList());
            }
            catch (Exception e) { Log.Write($"Saving the hash cache: {e.Message}"); }
        }
    }

    public static DupFile ToDup(DupGroup group, FileItem f) => new()
    {
        Group = group, Path = f.Path, Size = f.Size, Created = f.Created,
        Modified = f.Modified, Kind = f.Kind, Id = f.Id,
        Links = f.Links?.ToArray() ?? [],
        Pixels = f.PixelW > 0 ? $"{f.PixelW} × {f.PixelH}" : "",
    };

    // Paths that are one and the same file on the disk are folded into the
    // first of them by path, which keeps the other paths as its links.

    public static List<FileItem> FoldLinks(IEnumerable<FileItem> files,
                                           ScanResult? result = null)
    {
        var keep = new List<FileItem>();
        foreach (var g in files.GroupBy(f => f.Id))
        {
            // The head is the first path ignoring case, so the same path stands for a linked file
            // on every scan.
            var same = g.OrderBy(f => f.Path, StringComparer.OrdinalIgnoreCase).ToList();
            FileItem head = same[0];
            if (same.Count > 1)
            {
                head.Links = same.Skip(1).Select(f => f.Path).ToList();
                // Each extra path to the same file counts once; three paths give two hard links.
                if (result != null) result.HardLinked += same.Count - 1;
            }
            keep.Add(head);
        }
        return keep;
    }

    // Each drive gets its own workers. A drive with a seek penalty is read by
    // one worker in path order, any other drive by several at once.

    private sealed class Disks
    {
        private readonly ConcurrentDictionary<string, bool> _spinning =
            new(StringComparer.OrdinalIgnoreCase);

        public void Each(IReadOnlyList<FileItem> files, int ssdThreads,
            Action<FileItem> work, Pause pause, CancellationToken cancel)
        {
            if (files.Count == 0) return;

            Task[] tasks = files.GroupBy(f => Path.GetPathRoot(f.Dir.Path) ?? "",
                                         StringComparer.OrdinalIgnoreCase).ToList()
                .Select(drive => Task.Run(() =>
                {
                    // The seek-penalty answer is asked once per drive root and kept for the later
                    // pass over the same drive.
                    bool spinning = _spinning.GetOrAdd(drive.Key, Native.SeekPenalty);
                    // On a drive with a seek penalty one worker in path order keeps the head from
                    // jumping between files.
                    Finder.Each(spinning
                                    ? drive.OrderBy(f => f.Path,
                                                    StringComparer.OrdinalIgnoreCase).ToList()
                                    : drive.ToList(),
                                spinning ? 1 : ssdThreads, work, pause, cancel);
                }, cancel)).ToArray();
            try { Task.WaitAll(tasks); }
            catch (AggregateException e) when (e.Flatten().InnerExceptions.All(x => x is OperationCanceledException))
            {
                throw new OperationCanceledException(cancel);
            }
        }
    }

    public static void Each(IReadOnlyList<FileItem> files, int threads,
        Action<FileItem> work, Pause pause, CancellationToken cancel)
    {
        if (files.Count == 0) return;
        try
        {
            Parallel.ForEach(files, new ParallelOptions
            {
                MaxDegreeOfParallelism = threads,
                CancellationToken = cancel,
            }, f =>
            {
                // Each item waits here while the scan is paused, and the wait ends early on
                // cancellation.
                pause.Wait(cancel);
                work(f);
            });
        }
        catch (AggregateException e) when (e.Flatten().InnerExceptions
            .All(x => x is OperationCanceledException))
        {
            throw new OperationCanceledException(cancel);
        }
    }

    // The end blocks. The first and last block are hashed together; a file
    // of up to two blocks is hashed whole, which gives its full hash too.

    private static void HashEnds(FileItem f)
    {
        using var h = Open(f.Path);
        // The file must still have the size it was listed with.

        if (RandomAccess.GetLength(h) != f.Size)
            throw new IOException("The file changed while it was being scanned.");

        // Up to 131072 bytes the first and last block would overlap or cover the whole file, so
        // the whole file is read and its hash serves as both the partial and the full hash.
        if (f.Size <= Block * 2L)
        {
            byte[] b = new byte[(int)f.Size];
            Fill(h, b, 0);
            f.Partial = f.Full = Hash.From(SHA256.HashData(b));
            return;
        }
        byte[] buf = new byte[Block * 2];
        Fill(h, buf.AsSpan(0, Block), 0);
        // The last block starts at Size minus 65536, so it may share no bytes with the first one
        // only because the file is larger than two blocks here.
        Fill(h, buf.AsSpan(Block), f.Size - Block);
        f.Partial = Hash.From(SHA256.HashData(buf));
    }

    private static SafeFileHandle Open(string path)
        => File.OpenHandle(path, FileMode.Open, FileAccess.Read,
                           FileShare.Read | FileShare.Write | FileShare.Delete,
                           FileOptions.SequentialScan);

    private static void Fill(SafeFileHandle h, Span<byte> buffer, long offset)
    {
        int at = 0;
        while (at < buffer.Length)
        {
            int n = RandomAccess.Read(h, buffer[at..], offset + at);
            // A read of zero bytes before the span is full means the file got shorter under the
            // handle; without the throw the loop would never end.
            if (n <= 0) throw new IOException("The file ended early.");
            at += n;
        }
    }

    // The whole file, read in pieces of ReadSize, each piece reported as read.
    public static Hash HashAll(string path, long size, Action<long> read, Pause pause,
        CancellationToken cancel)
    {
        using var h = Open(path);
        if (RandomAccess.GetLength(h) != size)
            throw new IOException("The file changed while it was being scanned.");

        using var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        var buf = new byte[ReadSize];
        for (long at = 0; at < size; at += ReadSize)
        {
            // Waits here while the scan is paused, and ends early on cancellation.
            pause.Wait(cancel);
            int count = (int)Math.Min(ReadSize, size - at);
            Fill(h, buf.AsSpan(0, count), at);
            sha.AppendData(buf, 0, count);
            read(count);
        }
        return Hash.From(sha.GetHashAndReset());
    }

    // Compares two files byte for byte.
    public static bool SameBytes(string a, string b, CancellationToken cancel = default)
    {
        using SafeFileHandle x = Open(a), y = Open(b);
        long n = RandomAccess.GetLength(x);
        // Files of different length cannot be equal, and this also keeps the loop from reading
        // past the end of the shorter one.
        if (n != RandomAccess.GetLength(y)) return false;
        var p = new byte[ReadSize];
        var q = new byte[ReadSize];
        for (long at = 0; at < n; at += ReadSize)
        {
            cancel.ThrowIfCancellationRequested();
            int count = (int)Math.Min(ReadSize, n - at);
            Fill(x, p.AsSpan(0, count), at);
            Fill(y, q.AsSpan(0, count), at);
            if (!p.AsSpan(0, count).SequenceEqual(q.AsSpan(0, count))) return false;
        }
        return true;
    }
}
