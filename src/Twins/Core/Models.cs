using System;
using System.ComponentModel;

namespace Twins.Core
{
    /// <summary>What to do with the losers of a group.</summary>
    public enum CleanAction
    {
        /// <summary>Recycle Bin. Still recoverable, which is the default.</summary>
        Recycle,

        Move,

        /// <summary>One shared copy, every path intact.</summary>
        HardLink,
    }

    /// <summary>
    /// <see cref="Kind" /> is the category of a file; <see cref="Rule" /> is
    /// one parameter of how we choose which copy to keep.
    /// </summary>
    public enum Kind : byte
    {
        Other,
        Photo,
        Video,
        Music,
        Document,
        Archive,
    }

    /// <summary>How the file that survives is chosen.</summary>
    [Flags]
    public enum Rule
    {
        None = 0,
        PreferredFolder = 0b00_0001,
        OriginalName = 0b00_0010,
        Newest = 0b00_0100,
        Oldest = 0b00_1000,
        ShortestPath = 0b01_0000,
    }

    /// <summary>
    /// One folder, shared by the files in it.
    /// </summary>
    public sealed class Dir
    {
        /// <summary>
        /// A single Dir object can be shared by many files, and Totals groups on that object rather
        /// than on its path text.
        /// </summary>
        public readonly string Path;
        public Dir(string path) => Path = path;
    }

    public sealed class FileItem
    {
        public required Dir Dir;
        public required string Name;
        public long Size;
        public long Created;
        public long Modified;
        public Kind Kind;
        public bool Exact;
        public bool Photo;
        /// <summary>
        /// Check Known before using it.
        /// </summary>
        public FileId Id;                  // 0 when the source does not give one

        public Hash? Partial, Full;        // null until the stage that computes them
        public ulong? PHash;

        public ulong DHash;
        public int Rgb;
        public int PixelW;
        public int PixelH;

        public bool Dirty;
        public List<string>? Links;  // other names of the same file

        /// <summary>
        /// A root such as "C:\" already ends in a separator, so none is added.
        /// </summary>
        public string Path => Dir.Path.EndsWith('\\') ? Dir.Path + Name : Dir.Path + '\\' + Name;
    }

    public sealed class ScanProgress
    {
        public long Files, Folders, Candidates;
        public long HashedBytes, BytesToHash;
        public long Dupes, Reclaimable, CacheHits, Hashed;
        public long SkippedLinks, SkippedCloud, SkippedSystem, SkippedExcluded, Denied, Unreadable;
        public long PhotosDone, PhotosTotal, PhotosFailed;

        /// <summary>volatile so the scan's thread and the window's can share it.</summary>
        public volatile string Stage = "Starting";
        public volatile string Current = "";

        public readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        public readonly List<string> Notes = new();
    }

    public sealed class Pause
    {
        public bool Paused => !_run.IsSet;

        public void Set(bool paused)
        {
            if (paused)
            {
                _run.Reset();
                return;
            }
            _run.Set();
        }

        public void Wait(CancellationToken cancel) => _run.Wait(cancel);

        readonly ManualResetEventSlim _run = new(true);
    }

    public sealed class DupFile : INotifyPropertyChanged
    {
        /// <summary>Raised whenever a mark is taken or put down.</summary>
        public static event Action<DupFile>? Changed;

        bool _selected;

        /// <summary>
        /// Group is needed so TrySelect can count the copies that would stay kept.
        /// </summary>
        public required DupGroup Group { get; init; }  // for the guard on the last kept copy
        public required string Path { get; init; }
        public long Size { get; init; }
        public long Created { get; init; }
        public long Modified { get; init; }
        public Kind Kind { get; init; }
        public FileId Id { get; init; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Folder => System.IO.Path.GetDirectoryName(Path) ?? Path;
        public bool Selected => _selected;

        /// <summary>
        /// The only way to take or put down a mark, so the rule about the last kept copy
        /// lives in one place.
        /// </summary>
        public bool TrySelect(bool selected)
        {
            // Asking for the state the file already has counts as success and raises no events.
            if (selected == _selected) return true;
            // Marking is refused when this file is the only copy still kept, so every group always
            // keeps at least one.
            if (selected && Group.Kept <= 1) return false;   // the last one stays

            _selected = selected;
            Changed?.Invoke(this);
            PropertyChanged?.Invoke(this, new(null));      // null name = every binding on it
            return true;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string SizeText => Fmt.Size(Size);
        public string CreatedText => Fmt.Date(Created, "d MMM yyyy");
        public string ModifiedText => Fmt.Date(Modified, "d MMM yyyy");
        public string StateText => _selected ? "Remove" : "Keep";

        public string Detail
        {
            get
            {
                string where = Folder;
                if (Match.Length > 0)
                    where = Match + (Pixels.Length > 0 ? "  ·  " + Pixels : "") + "  ·  " + where;
                if (Links.Count > 0)
                    where += "  ·  also named " +
                             string.Join(", ", Links.Select(System.IO.Path.GetFileName)) +
                             " (hard link, same file)";
                return where;
            }
        }

        public string Tip => Path +
                             (Links.Count > 0
                 ? "\nThe same file under another name (hard link, takes no extra space):\n" +
                   string.Join("\n", Links)
                 : "");

        /// <summary>Other names of this one file.</summary>
        public IReadOnlyList<string> Links { get; init; } = Array.Empty<string>();

        public string Match { get; set; } = "";
        public string Pixels { get; init; } = "";
    }

    public sealed class DupGroup
    {
        public int Id { get; init; }
        public bool Similar { get; init; }
        /// <summary>
        /// For a similar group: are its members the same file twice, or shots that
        /// merely look alike? Ignored for an exact group.
        /// </summary>
        public bool AllIdentical { get; set; }
        public List<DupFile> Files { get; } = new();

        public string HashHex { get; init; } = "";

        /// <summary>
        /// Counted fresh on each read, so it always follows the current marks.
        /// </summary>
        public int Kept => Files.Count(f => !f.Selected);

        public long SelectedBytes => Files.Where(f => f.Selected).Sum(f => f.Size);
        public int SelectedCount => Files.Count(f => f.Selected);
        /// <summary>
        /// Every copy but one counts as extra. Three copies of 10 bytes give 20.
        /// </summary>
        public long Wasted => Files.Count < 2 ? 0 : Files.Sum(f => f.Size) - Files.Max(f => f.Size);
        public Kind Kind => Files.Count > 0 ? Files[0].Kind : Kind.Other;

        public string Title
        {
            get
            {
                // Files[0] is read here, so an exact group must hold at least one file when its
                // title is shown.
                if (!Similar)
                    return $"{Files.Count} identical copies  ·  {Fmt.Size(Files[0].Size)} each";

                return $"{Files.Count} photos  ·  " +
                       (AllIdentical ? "identical copies" : "similar, not identical");
            }
        }

        public string WastedText => Similar ? "" : Fmt.Size(Wasted) + " extra";

        public string Badge => Similar && !AllIdentical ? "SIMILAR, NOT IDENTICAL" : "";

        /// <summary>
        /// Cancels every mark in the group.
        /// </summary>
        public void ClearSelection()
        {
            // Clearing a mark is never refused, so after this loop every copy is kept.
            foreach (var f in Files)
                f.TrySelect(false);
        }
    }

    public sealed class ScanResult
    {
        public double Seconds;
        public long Files, Folders, Candidates, HashedBytes, CacheHits, Hashed;
        public long SkippedLinks, SkippedCloud, SkippedSystem, SkippedExcluded, Denied, Unreadable;
        public long HardLinked;
        public long PhotosFailed;
        public ScanOptions Options = new();
        public long When = Fmt.Now;

        public List<DupGroup> Groups = new();
        public List<DupGroup> SimilarGroups = new();
        public List<FileItem> Photos = new();
        /// <summary>How many files and bytes each folder has, itself and everything under it.</summary>
        public Dictionary<string, (int Files, long Bytes)> FolderTotals
            = new(StringComparer.OrdinalIgnoreCase);
        public List<string> Notes = new();

        /// <summary>
        /// One copy per group is counted as the one that stays.
        /// </summary>
        public int ExtraCopies => Groups.Sum(g => g.Files.Count - 1);
        public long Reclaimable => Groups.Sum(g => g.Wasted);
    }
}
