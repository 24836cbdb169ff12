using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;

namespace Twins.Core;

/// <summary>
/// Walks every root into FileItems. A few threads, up to one per core,
/// pulling directories off a shared stack.
/// </summary>
public sealed partial class Walker
{
    public const long MinPhotoBytes = 10 * 1024;

    private readonly ScanOptions _o;
    private readonly ScanProgress _p;
    private readonly Pause _pause;
    private readonly CancellationToken _cancel;
    private int _pending;
    private readonly HashSet<string> _exclude = new(StringComparer.OrdinalIgnoreCase);
    private readonly BlockingCollection<Dir> _queue = new(new ConcurrentStack<Dir>());
    private readonly List<FileItem> _all = new();

    private Walker(ScanOptions o, ScanProgress p, Pause pause, CancellationToken cancel)
    {
        _o = o;
        _p = p;
        _pause = pause;
        _cancel = cancel;
    }

    public static string Normalise(string path)
    {
        var full = Path.GetFullPath(path.Trim());
        // A root without its backslash is a relative path in Windows terms.
        return full.Length == 2 && full[1] == ':' ? full + '\\' :
            full.Length <= 3 ? full : full.TrimEnd('\\');
    }

    private static bool Inside(string path, string folder) =>
        path.Equals(folder, StringComparison.OrdinalIgnoreCase) ||
        path.StartsWith(folder.EndsWith('\\') ? folder : folder + '\\', StringComparison.OrdinalIgnoreCase);

    public static List<string> Roots(ScanOptions o, List<string>? notes = null)
    {
        var roots = new List<string>();
        foreach (var raw in o.Roots)
        {
            string r;
            try { r = Normalise(raw); }
            catch { notes?.Add($"{raw} is not a valid path."); continue; }

            if (!Directory.Exists(r))
            {
                notes?.Add($"{r} was not found and was left out.");
                continue;
            }
            var sys = Skip.SystemLocation(r);
            if (sys is not null)
            {
                notes?.Add($"{r} is in a system location ({sys}) and was left out.");
                continue;
            }
            roots.Add(r);
        }

        roots = roots.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        // D:\ and D:\Photos together would double every file under Photos, and
        // every group would say the same location twice.
        return roots.Where(r => !roots.Any(other => !other.Equals(r, StringComparison.OrdinalIgnoreCase) && Inside(r, other))).ToList();
    }

    public static List<FileItem> Run(ScanOptions o, ScanProgress p, Pause pause, CancellationToken cancel)
    {
        var w = new Walker(o, p, pause, cancel);

        foreach (var f in o.Exclude)
        {
            try { w._exclude.Add(Normalise(f)); } catch { }
        }

        var roots = Roots(o, p.Notes);
        if (roots.Count == 0)
        {
            return w._all;
        }

        foreach (var r in roots)
        {
            if (!w._exclude.Contains(r))
            {
                Interlocked.Increment(ref w._pending);
                w._queue.Add(new Dir(r));
            }
        }
        if (w._pending == 0)
        {
            return w._all;
        }

        int workers = Math.Clamp(Environment.ProcessorCount, 2, 8);
        var threads = new Thread[workers];
        Exception? failure = null;
        for (int i = 0; i < workers; i++)
        {
            threads[i] = new Thread(() =>
            {
                try
                {
                    w.Work();
                }
                catch (Exception e)
                {
                    failure ??= e;
                    w._queue.CompleteAdding();
                }
            })
            { IsBackground = true, Name = "Twins walk" };
            threads[i].Start();
        }
        foreach (var t in threads)
        {
            t.Join();
        }

        cancel.ThrowIfCancellationRequested();
        if (failure is not null)
        {
            throw failure;
        }
        return w._all;
    }

    /// <summary>
    /// Offline, or fetched from the cloud when opened or read: an online-only file whose
    /// reading would download it.
    /// </summary>
    private const FileAttributes Cloud =
        FileAttributes.Offline | (FileAttributes)0x40000 | (FileAttributes)0x400000;

    /// <summary>
    /// Lists one folder: its files into <paramref name="into"/>, its subfolders onto the queue.
    /// </summary>
    private void List(Dir dir, List<FileItem> into)
    {
        FileSystemInfo[] entries;
        try
        {
            entries = new DirectoryInfo(dir.Path).GetFileSystemInfos();
        }
        catch (Exception e) when (e is UnauthorizedAccessException or SecurityException or IOException)
        {
            Interlocked.Increment(ref _p.Denied);
            return;
        }
        Interlocked.Increment(ref _p.Folders);
        _p.Current = dir.Path;

        foreach (var e in entries)
        {
            _cancel.ThrowIfCancellationRequested();
            // A cloud placeholder is a reparse point too, so it is told apart first.
            if ((e.Attributes & Cloud) != 0)
            {
                Interlocked.Increment(ref _p.SkippedCloud);
                continue;
            }
            if ((e.Attributes & FileAttributes.ReparsePoint) != 0)
            {
                Interlocked.Increment(ref _p.SkippedLinks);
                continue;
            }

            if (e is DirectoryInfo d)
            {
                if (Skip.IsSystemFolder(dir.Path, d.Name, d.FullName))
                {
                    Interlocked.Increment(ref _p.SkippedSystem);
                    continue;
                }
                if (_exclude.Contains(d.FullName))
                {
                    Interlocked.Increment(ref _p.SkippedExcluded);
                    continue;
                }
                // Counted before it is queued, so the count cannot reach zero while it waits.
                Interlocked.Increment(ref _pending);
                _queue.Add(new Dir(d.FullName));
                continue;
            }

            var f = (FileInfo)e;
            Interlocked.Increment(ref _p.Files);
            var kind = Kinds.Of(f.Name);
            bool exact = f.Length >= _o.MinSize && (_o.Type is null || _o.Type == kind);
            bool photo = _o.Similar && Kinds.Decodable(f.Name) && f.Length >= MinPhotoBytes;
            if (!exact && !photo)
            {
                continue;
            }
            into.Add(new FileItem
            {
                Dir = dir,
                Name = f.Name,
                Size = f.Length,
                // UTC file times, the form Cleaner compares before it acts.
                Created = f.CreationTimeUtc.ToFileTimeUtc(),
                Modified = f.LastWriteTimeUtc.ToFileTimeUtc(),
                Kind = kind,
                Exact = exact,
                Photo = photo,
            });
        }
    }

    private void Work()
    {
        // Each worker collects its own list, merged at the end.
        var local = new List<FileItem>();
        try
        {
            foreach (var dir in _queue.GetConsumingEnumerable())
            {
                try
                {
                    if (_cancel.IsCancellationRequested)
                    {
                        continue;
                    }
                    _pause.Wait(_cancel);
                    List(dir, local);
                }
                catch (OperationCanceledException)
                {
                    // Cancelled mid-directory: keep what was found so far.
                }
                finally
                {
                    // The thread that drains the last directory closes the
                    // queue, so idle workers are not waiting forever.
                    if (Interlocked.Decrement(ref _pending) == 0 || _cancel.IsCancellationRequested)
                    {
                        _queue.CompleteAdding();
                    }
                }
            }
        }
        finally
        {
            lock (_all) _all.AddRange(local);
        }
    }
}
