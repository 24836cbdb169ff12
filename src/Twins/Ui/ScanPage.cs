/*
 * Builds the scan settings page: folder and exclusion lists, a file-kind filter, a minimum size,
 * similar-photo options, a start button, a live progress card and a summary card shown after a
 * scan. The user's choices live in a Settings object loaded once in the constructor and written
 * back by Save after each edit. Options turns those choices into ScanOptions when Start runs.
 * Session drives the rest: its StateChanged event calls OnState, which shows either the progress
 * card, refreshed every 200 ms by the timer calling Tick, or the done card built from Session.Scan
 * and Session.Message.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Twins.Core;

namespace Twins.Ui;

public sealed class ScanPage : PageBase
{
    private readonly StackPanel _roots, _excluded;
    private readonly TextBox _minMb;
    private readonly CheckBox _similar;
    private readonly Slider _alike;
    private readonly TextBlock _alikeText, _stage, _current, _detail, _startNote, _doneTitle, _doneText;
    private readonly Button _start, _pause, _cancel, _see;
    private readonly Border _progressCard, _doneCard;
    private readonly Stat _files, _dupes, _space, _time;
    private readonly Meter _meter;
    private readonly StackPanel _pillHolder;
    /// <summary>
    /// Runs only while Session.Scanning is true; OnState starts and stops it.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(200) };
    /// <summary>
    /// The Roots and Exclude lists in this object are edited in place, and the remove handlers
    /// built in Fill keep references to those same lists.
    /// </summary>
    private Settings _settings;
    /// <summary>
    /// -1 means all files; any other value is an index into Kinds.Names and becomes a Kind in
    /// Options.
    /// </summary>
    private int _type;

    public override string Title => "Scan";

    public ScanPage()
    {
        _roots = new();
        _excluded = new();
        _minMb = Kit.Input(70, "Files smaller than this are not compared");
        _similar = Kit.Check("Also find similar photos (resized, re-saved or lightly edited copies)");
        _alike = new() { Minimum = 75, Maximum = 100, Width = 220, TickFrequency = 1, IsSnapToTickEnabled = true, VerticalAlignment = VerticalAlignment.Center };
        _alikeText = Kit.T("", 12.5, Kit.Dim);
        _start = new() { Content = "Start scan", HorizontalAlignment = HorizontalAlignment.Left };
        _pause = Kit.Ghost("Pause");
        _cancel = Kit.Ghost("Cancel");
        _startNote = Kit.T("", 12.5, Kit.Bad, wrap: true);
        _stage = Kit.T("", 15, bold: true);
        _current = Kit.T("", 12, Kit.Faint);
        _detail = Kit.T("", 12.5, Kit.Dim, wrap: true);
        _files = new("Files checked"); _dupes = new("Duplicates found");
        _space = new("Space reclaimable"); _time = new("Time");
        _meter = new(8);
        _doneTitle = Kit.T("", 15, bold: true, wrap: true);
        _doneText = Kit.T("", 13, Kit.Dim, wrap: true);
        _see = new() { Content = "See the duplicates", HorizontalAlignment = HorizontalAlignment.Left };
        _pillHolder = new();
        _settings = Session.Data.LoadSettings();
        // The kind choice is kept outside _settings and copied back into it by Save.
        _type = _settings.Type;

        var folders = Kit.Ghost("Add folders…");
        folders.Click += (_, _) => AddRoots(Kit.AskFolders("Folders to scan", true));
        var picks = new StackPanel { Orientation = Orientation.Horizontal, Children = { folders } };
        // Drive buttons are built once, here, so a drive attached after the page opens gets no
        // button.
        foreach (var drive in DriveInfo.GetDrives())
        {
            string label;
            // An exception while querying a drive drops that drive instead of failing the page;
            // only drives that are ready and fixed or removable get a button.
            try
            {
                if (!drive.IsReady || drive.DriveType is not DriveType.Fixed and not DriveType.Removable) continue;
                label = $"Whole drive {drive.Name.TrimEnd('\\')}";
            }
            catch { continue; }
            var button = Kit.Ghost(label);
            button.Margin = new Thickness(8, 0, 0, 0);
            // Each click handler captures its own drive name, so "D:\" adds "D:\" and its button
            // reads "Whole drive D:" after the trailing backslash is trimmed.
            var root = drive.Name;
            button.Click += (_, _) => AddRoots(new[] { root });
            picks.Children.Add(button);
        }

        var folderCard = Kit.Titled("Where to look", Kit.Stack(10, _roots, picks));

        var leaveOut = Kit.Ghost("Leave out a folder…");
        leaveOut.HorizontalAlignment = HorizontalAlignment.Left;
        leaveOut.Click += (_, _) =>
        {
            foreach (var folder in Kit.AskFolders("Folders to leave out", true))
                if (!_settings.Exclude.Contains(folder, StringComparer.OrdinalIgnoreCase)) _settings.Exclude.Add(folder);
            Save();
            ShowLists();
        };
        var excludeCard = Kit.Titled("What to leave out", Kit.Stack(10, _excluded, leaveOut,
            Kit.T("Always left out, whatever you choose: Windows, Program Files, ProgramData, AppData, the Recycle Bin and other system folders; junctions and symbolic links; and cloud files that are online-only (OneDrive and the like), so a scan never downloads anything. Two names that are hard links to the same file count as one file, not as duplicates.", 12, Kit.Faint, wrap: true)));

        var sizeRow = Kit.Inline(8, Kit.T("Smallest file to compare", 13), _minMb, Kit.T("MB", 13, Kit.Dim));
        // Formatted in the current culture with at most three decimals, so 0.5 shows as "0.5" or
        // "0,5" depending on the culture.
        _minMb.Text = _settings.MinSizeMb.ToString("0.###", CultureInfo.CurrentCulture);
        // Saved on losing focus rather than on each keystroke; Start also calls Save, so an edit
        // still in focus is not lost.
        _minMb.LostFocus += (_, _) => Save();
        BuildPills();
        var typeCard = Kit.Titled("What to compare",
            Kit.Stack(12, _pillHolder, sizeRow,
                Kit.T("Two files are duplicates only when their whole contents are identical, byte for byte. The name, the size and the dates decide nothing.", 12, Kit.Faint, wrap: true)));

        _similar.IsChecked = _settings.Similar;
        // The clamp keeps an out-of-range stored value such as 60 inside the slider's 75 to 100
        // range.
        _alike.Value = Math.Clamp(_settings.SimilarityPct, 75, 100);
        // Attached after the initial value is set, so loading the stored value does not trigger a
        // save.
        _alike.ValueChanged += (_, _) => { ShowAlikeness(); Save(); };
        _similar.Click += (_, _) => Save();
        ShowAlikeness();
        var photoCard = Kit.Titled("Similar photos (optional)",
            Kit.Stack(10, _similar, Kit.Inline(10, Kit.T("How alike", 13), _alike, _alikeText),
                Kit.T("This is a separate search that compares how photos look, for every photo over 10 KB whatever the size above. What it finds is shown on its own page, always labelled \"similar, not identical\", and is never marked for you.", 12, Kit.Faint, wrap: true)));

        _start.Click += async (_, _) => await Start();
        var actions = Kit.Stack(8, _start, _startNote);

        // Tick is called straight away so the button label and stage text change without waiting
        // up to 200 ms for the timer.
        _pause.Click += (_, _) => { Session.Pause.Set(!Session.Pause.Paused); Tick(); };
        _cancel.Click += (_, _) => Session.Cancel();
        _cancel.Margin = new Thickness(8, 0, 0, 0);
        var controls = new StackPanel { Orientation = Orientation.Horizontal, Children = { _pause, _cancel } };
        var row = new DockPanel();
        DockPanel.SetDock(controls, Dock.Right);
        row.Children.Add(controls);
        _stage.VerticalAlignment = VerticalAlignment.Center;
        row.Children.Add(_stage);
        _progressCard = Kit.Card(Kit.Stack(12, row, Kit.Row(14, null, _files, _dupes, _space, _time), _meter, _detail, _current), 16);
        _progressCard.BorderBrush = Kit.Accent;

        _see.Click += (_, _) => Kit.Navigate?.Invoke("Duplicates");
        _doneCard = Kit.Card(Kit.Stack(8, _doneTitle, _doneText, _see), 16);

        Content = Kit.Stack(14, _progressCard, _doneCard, folderCard, excludeCard, typeCard, photoCard, actions);

        _timer.Tick += (_, _) => Tick();
        Session.StateChanged += OnState;
        ShowLists();
        OnState();
    }

    private void BuildPills()
    {
        // Kinds.Names entry 0 is skipped, so each pill value matches its index from 1 upward, and
        // "All files" carries -1.
        var kinds = new List<(string, int)> { ("All files", -1) };
        for (var i = 1; i < Kinds.Names.Length; i++) kinds.Add((Kinds.Names[i], i));
        _pillHolder.Children.Clear();
        _pillHolder.Children.Add(Kit.Pills(kinds.ToArray(), _type, v => { _type = v; Save(); }));
    }

    /// <summary>
    /// Each folder is checked against Skip.SystemLocation first. A rejected folder's note is
    /// cleared by any later accepted folder, so adding [C:\Windows, D:\Photos] ends with an empty
    /// note.
    /// </summary>
    private void AddRoots(IEnumerable<string> folders)
    {
        foreach (var folder in folders)
        {
            var reason = Skip.SystemLocation(folder);
            if (reason is not null) { _startNote.Text = $"{folder} is in a system location ({reason}), which Twins never scans."; continue; }
            if (!_settings.Roots.Contains(folder, StringComparer.OrdinalIgnoreCase)) _settings.Roots.Add(folder);
            _startNote.Text = "";
        }
        Save();
        ShowLists();
    }

    private void ShowLists()
    {
        // The exclusions list is given an empty text, so nothing is shown when it is empty.
        Fill(_roots, _settings.Roots, "No folders chosen yet. Add the folders or drives to look through.");
        Fill(_excluded, _settings.Exclude, "");
    }

    private void Fill(StackPanel panel, List<string> paths, string empty)
    {
        panel.Children.Clear();
        if (paths.Count == 0 && empty.Length > 0)
            panel.Children.Add(Kit.T(empty, 13, Kit.Dim, wrap: true));
        foreach (var path in paths.ToList())
        {
            var remove = new TextBlock
            {
                Text = "\uE711", FontFamily = new("Segoe MDL2 Assets"), FontSize = 11, Foreground = Kit.Dim,
                Cursor = Cursors.Hand, ToolTip = "Remove from the list",
                Padding = new(8, 6, 4, 6), VerticalAlignment = VerticalAlignment.Center,
            };
            // Removal is refused while a scan runs. Otherwise the path is removed from the same
            // list held in _settings, saved, and both lists are rebuilt.
            remove.MouseLeftButtonUp += (_, _) =>
            {
                if (Session.Scanning) return;
                paths.Remove(path); Save(); ShowLists();
            };
            var line = new DockPanel();
            DockPanel.SetDock(remove, Dock.Right);
            line.Children.Add(remove);
            var icon = new TextBlock
            {
                Text = path.Length <= 3 ? "\uEDA2" : "\uE8B7", FontFamily = new("Segoe MDL2 Assets"), FontSize = 14,
                Foreground = Kit.Accent, Margin = new(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center,
            };
            DockPanel.SetDock(icon, Dock.Left);
            line.Children.Add(icon);
            var text = Kit.T(path, 13);
            text.VerticalAlignment = VerticalAlignment.Center;
            line.Children.Add(text);
            panel.Children.Add(new Border
            {
                Background = Kit.Panel2, CornerRadius = new(7), Padding = new(12, 4, 6, 4), Margin = new(0, 0, 0, 6),
                Child = line,
            });
        }
    }

    /// <summary>
    /// Text that does not parse, or a negative value, falls back to 1, so "abc" or "-5" both give 1
    /// MB. Zero is kept as zero.
    /// </summary>
    private double MinMb()
    {
        var text = _minMb.Text.Trim();
        return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var mb) && mb >= 0 ? mb : 1;
    }

    /// <summary>
    /// Reloads the stored settings and overwrites only the six fields this page owns, so any other
    /// stored fields stay as they were. Roots and Exclude are assigned by reference, not copied.
    /// </summary>
    private void Save()
    {
        _settings.Type = _type;
        _settings.MinSizeMb = MinMb();
        _settings.Similar = _similar.IsChecked == true;
        _settings.SimilarityPct = (int)_alike.Value;
        var kept = Session.Data.LoadSettings();
        kept.Roots = _settings.Roots;
        kept.Exclude = _settings.Exclude;
        kept.Type = _settings.Type;
        kept.MinSizeMb = _settings.MinSizeMb;
        kept.Similar = _settings.Similar;
        kept.SimilarityPct = _settings.SimilarityPct;
        Session.Data.SaveSettings(kept);
    }

    /// <summary>
    /// The lists are copied into new collections, so later edits on the page do not reach a running
    /// scan. MinSize is in bytes and at least 1: 1.5 MB gives 1572864, and 0 MB gives 1.
    /// </summary>
    public ScanOptions Options() => new()
    {
        Roots = [.. _settings.Roots],
        Exclude = [.. _settings.Exclude],
        Type = _type >= 0 ? (Kind?)_type : null,
        MinSize = Math.Max(1, (long)(MinMb() * 1024 * 1024)),
        Similar = _similar.IsChecked == true,
        SimilarityPct = (int)_alike.Value,
    };

    /// <summary>
    /// Save runs before the roots check so the latest minimum-size text is stored even when the
    /// scan does not start.
    /// </summary>
    private async Task Start()
    {
        if (!Session.Allowed()) return;
        Save();
        if (_settings.Roots.Count == 0) { _startNote.Text = "Add at least one folder or drive to scan."; return; }
        _startNote.Text = "";
        await Session.Start(Options());
    }

    /// <summary>
    /// Handles three cases: a scan in progress, nothing to report, or a finished, cancelled or
    /// failed scan.
    /// </summary>
    private void OnState()
    {
        var scanning = Session.Scanning;
        _progressCard.Visibility = scanning ? Visibility.Visible : Visibility.Collapsed;
        _start.IsEnabled = !scanning;
        _start.Opacity = scanning ? 0.5 : 1;

        if (scanning)
        {
            _doneCard.Visibility = Visibility.Collapsed;
            _timer.Start();
            Tick();
            return;
        }

        _timer.Stop();
        var scan = Session.Scan;
        // No scan result and no message means there is nothing to report yet, so the done card
        // stays hidden.
        if (scan is null && Session.Message.Length == 0)
        {
            _doneCard.Visibility = Visibility.Collapsed;
            return;
        }

        _doneCard.Visibility = Visibility.Visible;
        // The button is shown only when the result has at least one duplicate group.
        _see.Visibility = scan is { Groups.Count: > 0 } ? Visibility.Visible : Visibility.Collapsed;

        // A message without a result means the scan ended early. MessageIsProblem decides whether
        // the title reads "did not finish" or "cancelled".
        if (scan is null)
        {
            _doneTitle.Text = Session.MessageIsProblem ? "The scan did not finish" : "Scan cancelled";
            _doneText.Text = Session.Message;
            return;
        }

        _doneTitle.Text = scan.Groups.Count == 0
            ? "No duplicates were found"
            : $"{Fmt.Count(scan.Groups.Count, "group", "groups")} of duplicates: {Fmt.Count(scan.ExtraCopies, "extra copy", "extra copies")}, {Fmt.Size(scan.Reclaimable)} reclaimable";
        // The first line is always present. The lines below are added only when their counts are
        // above zero, and all lines are joined with newlines.
        var lines = new List<string> { $"Checked {Fmt.Count(scan.Files, "file", "files")} in {Fmt.Count(scan.Folders, "folder", "folders")} in {Fmt.Span(scan.Seconds)}. {scan.Candidates:N0} shared a size with another file; {Fmt.Size(scan.HashedBytes)} was read from {Fmt.Count(scan.Hashed, "file", "files")}, and {Fmt.Count(scan.CacheHits, "file was", "files were")} already known from an earlier scan." };
        var skipped = new List<string>();
        if (scan.SkippedSystem > 0) skipped.Add($"{scan.SkippedSystem:N0} system folders and files");
        if (scan.SkippedLinks > 0) skipped.Add($"{scan.SkippedLinks:N0} junctions and links");
        if (scan.SkippedCloud > 0) skipped.Add($"{scan.SkippedCloud:N0} online-only cloud items");
        if (scan.SkippedExcluded > 0) skipped.Add($"{scan.SkippedExcluded:N0} folders you left out");
        if (skipped.Count > 0) lines.Add("Left out: " + string.Join(", ", skipped) + ".");
        if (scan.HardLinked > 0) lines.Add($"{Fmt.Count(scan.HardLinked, "name is a hard link", "names are hard links")} to a file already counted, and not a copy.");
        // One line covers both counts and appears when either is nonzero.
        if (scan.Denied + scan.Unreadable > 0) lines.Add($"{scan.Denied:N0} folders and {scan.Unreadable:N0} files could not be read (in use, or no permission) and were not compared.");
        if (scan.Options.Similar)
            lines.Add($"Similar photos: {Fmt.Count(scan.SimilarGroups.Count, "group", "groups")} among {Fmt.Count(scan.Photos.Count, "photo", "photos")}."
                + (scan.PhotosFailed > 0 ? $" {Fmt.Count(scan.PhotosFailed, "photo", "photos")} could not be opened as a picture (Windows has no codec for the format, or the file is damaged) and took no part." : ""));
        if (Session.Message.Length > 0) lines.Add(Session.Message);
        _doneText.Text = string.Join("\n", lines);
    }

    /// <summary>
    /// Progress counters are read with Interlocked.Read because the scan updates them on other
    /// threads, and the read of each 64-bit value stays whole.
    /// </summary>
    private void Tick()
    {
        var progress = Session.Progress;
        // Nothing is updated until the session has a progress object.
        if (progress is null) return;
        var paused = Session.Pause.Paused;
        _pause.Content = paused ? "Resume" : "Pause";
        _stage.Text = paused ? "Paused" : progress.Stage + "…";
        _files.Set(Interlocked.Read(in progress.Files).ToString("N0"), null);
        _dupes.Set(Interlocked.Read(in progress.Dupes).ToString("N0"), null);
        _space.Set(Fmt.Size(Interlocked.Read(in progress.Reclaimable)), null, Kit.Accent);
        _time.Set(Fmt.Span(progress.Clock.Elapsed.TotalSeconds), null);
        var total = Interlocked.Read(in progress.BytesToHash);
        var read = Interlocked.Read(in progress.HashedBytes);
        var photosTotal = Interlocked.Read(in progress.PhotosTotal);
        var photosDone = Interlocked.Read(in progress.PhotosDone);
        // The meter follows photos during the photo stage when a total is known, for example 250
        // of 1000 gives 25. Otherwise it follows bytes once a byte total exists. Before that it
        // sits at 0 while folders are listed.
        if (progress.Stage.StartsWith("Looking at photos") && photosTotal > 0)
        {
            _meter.Set(photosDone * 100.0 / photosTotal);
            _detail.Text = $"{photosDone:N0} of {photosTotal:N0} photos looked at";
        }
        else if (total > 0)
        {
            // For example, 3 GB read of 12 GB gives 25.
            _meter.Set(read * 100.0 / total);
            _detail.Text = $"{Fmt.Size(read)} of {Fmt.Size(total)} read  ·  {Interlocked.Read(in progress.Candidates):N0} files share a size with another  ·  {Interlocked.Read(in progress.CacheHits):N0} already known";
        }
        else
        {
            _meter.Set(0);
            _detail.Text = $"{Interlocked.Read(in progress.Folders):N0} folders listed";
        }
        _current.Text = progress.Current;
    }

    private void ShowAlikeness()
    {
        var pct = (int)_alike.Value;
        // 97 to 100 adds "nearly the same", 75 to 82 adds the loose warning, and 83 to 96 adds no
        // extra text.
        _alikeText.Text = $"{pct}% alike or more" + (pct >= 97 ? "  (nearly the same picture)" : pct <= 82 ? "  (loose: expect some photos that only resemble each other)" : "");
    }
}
