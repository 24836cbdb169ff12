/*
 * Rebuilds the history list from Session.Data each time the page is shown or refreshed. The list
 * has a help card, a status note, then one card per past clean-up with its date, file count, size
 * and where the files went. Each card loads up to 200 of its items the first time its files are
 * expanded. A Move clean-up that has not been undone gets an Undo button. Undo runs
 * Cleaner.UndoMove off the UI thread, writes the outcome into the shared note and rebuilds the
 * list.
 */
using System.Windows;
using System.Windows.Controls;
using Twins.Core;

namespace Twins.Ui;

/// <summary>
/// Every clean-up ever made, with what it removed, where the files went, and the way back where there is one.
/// </summary>
public sealed class HistoryPage : PageBase
{
    public override string Title => "History";

    private readonly StackPanel _list = new();
    /// <summary>
    /// Kept across Refresh calls rather than rebuilt, so the message Undo writes here is still
    /// shown after the list is rebuilt.
    /// </summary>
    private readonly TextBlock _note = Kit.T("", 12.5, Kit.Good, wrap: true);

    public HistoryPage()
    {
        Content = _list;
    }

    public override void Shown() => Refresh();

    public override void Refresh()
    {
        // Everything is rebuilt from scratch, so the old cards and their click handlers are
        // discarded along with them.
        _list.Children.Clear();

        var recycleBin = Kit.Ghost("Open the Recycle Bin");
        recycleBin.HorizontalAlignment = HorizontalAlignment.Left;
        recycleBin.Click += (_, _) => Kit.OpenPath("shell:RecycleBinFolder");
        var help = Kit.Card(Kit.Stack(8,
            Kit.T("Getting files back", 14, bold: true),
            Kit.T("Files moved to the Recycle Bin can be restored from there: open the Recycle Bin, select them and " +
                  "choose Restore. They return to the folders they came from. Files moved to a folder can be put back " +
                  "with Undo below. Files replaced with hard links are all still there under their old paths.",
                13, Kit.Dim, wrap: true),
            recycleBin), 16);
        help.Margin = new Thickness(0, 0, 0, 12);
        _list.Children.Add(help);
        _note.Margin = new Thickness(2, 0, 0, 12);
        // Collapsed while empty, so no blank gap appears before any undo has run.
        _note.Visibility = _note.Text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        _list.Children.Add(_note);

        var cleanups = Session.Data.Cleanups();
        if (cleanups.Count == 0)
        {
            _list.Children.Add(Kit.T("No clean-ups yet. Each one will be listed here with its date, how many files it " +
                                     "touched, the space it freed and where the files went.", 13, Kit.Dim, wrap: true));
            return;
        }

        foreach (var cleanup in cleanups)
        {
            // An Action string that does not parse is treated as Recycle, so it gets the Recycle
            // wording and no Undo button.
            var action = Enum.TryParse<CleanAction>(cleanup.Action, out var parsed) ? parsed : CleanAction.Recycle;
            // A Move reads "… moved". A Recycle notes the space only comes back when the bin is
            // emptied. Anything else, a hard-link clean-up, reads "… freed".
            var freed = $"{Fmt.Size(cleanup.Bytes)} {(action == CleanAction.Move ? "moved" : action == CleanAction.Recycle ? "(freed when the bin is emptied)" : "freed")}";
            var how = action switch
            {
                CleanAction.Recycle  => "to the Recycle Bin",
                CleanAction.Move     => $"to {cleanup.Dest}",
                _                    => "replaced with hard links to the copy that stayed",
            };

            var tag = Kit.T($"{Fmt.Local(cleanup.Ts):ddd d MMM yyyy, HH:mm}  ·  {Fmt.Count(cleanup.Files, "file", "files")}  ·  {freed}",
                14, bold: true, wrap: true);
            // Hard links leave the files where they were, so that text has no "Moved " prefix. A
            // non-zero UndoneTs marks the clean-up as undone, appends the time and switches the
            // colour to Watch.
            var detail = Kit.T((action == CleanAction.HardLink ? "" : "Moved ") + how +
                               (cleanup.UndoneTs > 0 ? $"  ·  undone {Fmt.Local(cleanup.UndoneTs):d MMM yyyy, HH:mm}" : ""),
                12.5, cleanup.UndoneTs > 0 ? Kit.Watch : Kit.Dim, wrap: true);

            var files = new StackPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0) };
            var showFiles = Kit.Ghost("Show the files");
            showFiles.Click += (_, _) =>
            {
                // Items are fetched only on the first click; later clicks just toggle visibility.
                // The loaded lines stay as they were until Refresh rebuilds the card.
                if (files.Children.Count == 0)
                {
                    var items = Session.Data.CleanupItems(cleanup.Id);
                    // Capped to keep the card short. For example, 250 items give 200 lines plus
                    // "…and 50 more".
                    foreach (var item in items.Take(200))
                    {
                        // A status other than the three named ones shows just the source path.
                        var line = item.Status switch
                        {
                            "moved"     => $"{item.Source}  →  {item.Target}",
                            "restored"  => $"{item.Source}  (put back)",
                            "linked"    => $"{item.Source}  →  hard link to {item.Target}",
                            _           => item.Source,
                        };
                        files.Children.Add(Kit.T(line, 12, Kit.Dim));
                    }
                    if (items.Count > 200)
                        files.Children.Add(Kit.T($"…and {items.Count - 200:N0} more", 12, Kit.Faint));
                }
                files.Visibility = files.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                showFiles.Content = files.Visibility == Visibility.Visible ? "Hide the files" : "Show the files";
            };

            var actions = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            actions.Children.Add(showFiles);
            // Only a Move that has not been undone can be put back from here. Recycled files come
            // back through the bin, and hard-link clean-ups get no Undo.
            if (action == CleanAction.Move && cleanup.UndoneTs == 0)
            {
                var undo = Kit.Ghost("Undo: put the files back");
                undo.Margin = new Thickness(8, 0, 0, 0);
                undo.Click += async (_, _) => await Undo(cleanup);
                actions.Children.Add(undo);

                var open = Kit.Ghost("Open the folder");
                open.Margin = new Thickness(8, 0, 0, 0);
                open.Click += (_, _) => Kit.OpenPath(cleanup.Dest);
                actions.Children.Add(open);
            }

            var card = Kit.Card(Kit.Stack(4, tag, detail, actions, files), 14);
            card.Margin = new Thickness(0, 0, 0, 10);
            _list.Children.Add(card);
        }
    }

    private async Task Undo(CleanupRow cleanup)
    {
        // Returns silently if the action is not allowed or another operation is running. Setting
        // Busy then keeps other operations out until the finally block clears it.
        if (!Session.Allowed() || Session.Busy || Session.Scanning) return;
        Session.Busy = true;
        try
        {
            // Runs on a worker thread so the window stays responsive. It yields the number of
            // files restored and the list of files that were skipped.
            var (restored, skipped) = await Task.Run(() => Cleaner.UndoMove(Session.Data, cleanup));
            // The wording follows the counts: with exactly one restored file the message says
            // "it", otherwise "they". A skipped clause is added only when something was skipped.
            _note.Text = $"{Fmt.Count(restored, "file", "files")} put back where {(restored == 1 ? "it" : "they")} came from." +
                         (skipped.Count > 0 ? $" {Fmt.Count(skipped.Count, "file", "files")} could not be put back." : "") +
                         " Scan again to see them in the results.";
            _note.Foreground = skipped.Count > 0 ? Kit.Watch : Kit.Good;
            // The skipped files are listed in a dialog, and the note turns to the Watch colour to
            // match.
            if (skipped.Count > 0) Dialog.ShowSkipped(Window.GetWindow(this)!, "Some files were not put back", skipped);
        }
        catch (Exception e)
        {
            Log.Write("Undo: " + e);
            _note.Text = $"The undo stopped: {e.Message}";
            _note.Foreground = Kit.Bad;
        }
        finally
        {
            // Always clears Busy and rebuilds the list, so a successful undo's card loses its Undo
            // button and shows the undone time, while _note keeps the message.
            Session.Busy = false;
            Refresh();
        }
    }
}
