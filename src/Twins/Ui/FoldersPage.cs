/*
 * Lists pairs of folders from the current scan that hold copies of the same files, one card per
 * pair, with buttons to mark one side's copies or to jump to the duplicates list. Refresh rebuilds
 * the whole panel from Session.Scan each time it runs. The status note is a field that is re-added
 * on every rebuild, so a message written by Keep survives the next Refresh. Only the first
 * MaxShown pairs get cards, and one closing line counts the rest.
 */
using System.Windows;
using System.Windows.Controls;
using Twins.Core;

namespace Twins.Ui;

/// <summary>Pairs of folders that hold copies of the same files.</summary>
public sealed class FoldersPage : PageBase
{
    /// <summary>
    /// Caps the cards built per refresh: with 200 pairs, 150 cards are shown and the closing line
    /// reads "…and 50 more pairs with less in common."
    /// </summary>
    private const int MaxShown = 150;

    public override string Title => "Folders";

    private readonly StackPanel _list = new();
    /// <summary>
    /// Created once and re-added after each clear, so its text outlives the rebuilt list; while its
    /// text is empty it stays collapsed.
    /// </summary>
    private readonly TextBlock _note = Kit.T("", 12.5, Kit.Good, wrap: true);

    public FoldersPage() => Content = _list;

    public override void Refresh()
    {
        // Everything is rebuilt from scratch, so repeated calls never stack duplicate cards.
        _list.Children.Clear();
        ScanResult? scan = Session.Scan;
        if (scan is null)
        {
            _list.Children.Add(Kit.NoScan("Choose folders on the Scan page and this page fills in from the same scan."));
            return;
        }

        List<FolderPair> pairs = FolderPairs.Find(scan, 2);
        TextBlock intro = Kit.T(pairs.Count == 0
                ? "No two folders share more than one duplicate in this scan."
                : "Folders that hold copies of the same files, the pair with the most duplicated space first. \"100% the same\" means every checked file in each folder has an identical copy in the other. Choosing a side only marks files; nothing is removed until you clean up on the Duplicates page.",
            13, Kit.Dim, wrap: true);
        intro.Margin = new Thickness(2, 0, 0, 12);
        _list.Children.Add(intro);

        _note.Margin = new Thickness(2, 0, 0, 12);
        // After a rebuild this shows the last Keep message again, or hides the note if no message
        // has been set yet.
        _note.Visibility = _note.Text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        _list.Children.Add(_note);

        // Each iteration gets its own pair variable, so the click handlers below capture the pair
        // of their own card.
        foreach (FolderPair pair in pairs.Take(MaxShown))
        {
            // Ninety per cent or more is drawn in the accent colour; a Percent of 93.6 shows as
            // "94%" in that colour, while 89.6 shows "90%" in the normal colour.
            TextBlock percent = Kit.T($"{pair.Percent:0}%", 26, pair.Percent >= 90 ? Kit.Accent : Kit.Fg, bold: true);
            StackPanel gauge = Kit.Stack(0, percent, Kit.T("the same", 12, Kit.Dim));
            gauge.Width = 92;
            DockPanel.SetDock(gauge, Dock.Left);

            // Builds one folder line whose tooltip gives that side's shared count against its
            // checked files, for example "40 of its 50 checked files".
            TextBlock Side(string path, int shared, int files)
            {
                TextBlock t = Kit.T(path, 13.5, bold: true);
                t.ToolTip = $"{path}\n{shared:N0} of its {files:N0} checked files have an identical copy in the other folder";
                return t;
            }

            Button keepFirst = Kit.Ghost("Keep the first, mark the second's copies");
            Button keepSecond = Kit.Ghost("Keep the second, mark the first's copies");
            Button show = Kit.Ghost("Show these duplicates");
            keepSecond.Margin = show.Margin = new Thickness(8, 0, 0, 0);
            // Keep takes the folder to keep and then the folder to mark, so this button keeps A
            // and marks B's copies, and the next one does the reverse.
            keepFirst.Click += (_, _) => Keep(pair, pair.A, pair.B);
            keepSecond.Click += (_, _) => Keep(pair, pair.B, pair.A);
            // Only folder A is passed as the filter, and navigation is skipped when no Navigate
            // handler is set.
            show.Click += (_, _) => { ResultsPage.FolderFilter = pair.A; Kit.Navigate?.Invoke("Duplicates"); };

            StackPanel buttons = new() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(keepFirst);
            buttons.Children.Add(keepSecond);
            buttons.Children.Add(show);

            DockPanel row = new();
            row.Children.Add(gauge);
            row.Children.Add(Kit.Stack(3,
                Side(pair.A, pair.SharedA, pair.FilesA),
                Side(pair.B, pair.SharedB, pair.FilesB),
                Kit.T($"{Fmt.Count(pair.Groups.Count, "file", "files")} in common, {Fmt.Size(pair.SharedBytes)}  ·  first: {pair.SharedA:N0} of {pair.FilesA:N0} files also in the second  ·  second: {pair.SharedB:N0} of {pair.FilesB:N0} also in the first", 12, Kit.Dim, wrap: true),
                buttons));

            Border card = Kit.Card(row, 14);
            card.Margin = new Thickness(0, 0, 0, 10);
            _list.Children.Add(card);
        }

        if (pairs.Count > MaxShown)
        {
            _list.Children.Add(Kit.T($"…and {pairs.Count - MaxShown:N0} more pairs with less in common.", 12.5, Kit.Faint));
        }
    }

    private void Keep(FolderPair pair, string keep, string remove)
    {
        // When the session disallows marking or is busy, the method returns without marking
        // anything and the note stays unchanged.
        if (!Session.Allowed() || Session.Busy) { return; }
        int marked = FolderPairs.KeepSide(pair, keep, remove);
        // The message goes into the persistent note, so it is still shown after the page is
        // refreshed.
        _note.Text = $"Marked {Fmt.Count(marked, "copy", "copies")} under {remove}; the copies under {keep} stay. Go to Duplicates to review and clean up.";
        _note.Visibility = Visibility.Visible;
    }
}
