/*
 * Shows the licence state and offers activation, a server re-check, deactivation and update
 * install, all on one page. Render rebuilds the status texts and switches between the key panel
 * and the owner panel; it runs on construction, whenever Licensing raises Changed, and each time
 * the page is shown. Every server action goes through Busy, which runs one action at a time and
 * reports failures in the note. An update found by CheckUpdate is kept in Licensing.PendingUpdate,
 * and Install then downloads, verifies and launches it before quitting the app.
 */
using System.Windows;
using System.Windows.Controls;
using Mint.Client;
using Twins.Core;

namespace Twins.Ui;

/// <summary>Licence status, activation and updates.</summary>
public sealed class LicencePage : PageBase
{
    private readonly TextBlock _state;
    private readonly TextBlock _message;
    private readonly TextBlock _detail;
    private readonly TextBlock _note;
    private readonly TextBox _key;
    private readonly Button _activate;
    private readonly Button _buy;
    private readonly Button _check;
    private readonly Button _deactivate;
    private readonly Button _manage;
    private readonly StackPanel _keyPanel;
    private readonly StackPanel _ownerPanel;
    private readonly TextBlock _updateText;
    private readonly Button _updateCheck;
    private readonly Button _install;
    /// <summary>
    /// Set while any licence or update action runs; Busy checks it so that a second click or Enter
    /// during an await is ignored instead of starting an overlapping request.
    /// </summary>
    private bool _busy;

    public override string Title => "Licence";

    private static Button Btn(string text) => new() { Content = text, Margin = new Thickness(0, 0, 10, 0) };

    /// <summary>
    /// Lays the children out in a row and centres each FrameworkElement vertically so the key box
    /// and buttons line up; other UIElements are added unchanged.
    /// </summary>
    private static StackPanel Line(params UIElement[] kids)
    {
        StackPanel panel = new() { Orientation = Orientation.Horizontal };
        foreach (UIElement kid in kids)
        {
            if (kid is FrameworkElement element)
            {
                element.VerticalAlignment = VerticalAlignment.Center;
            }

            panel.Children.Add(kid);
        }

        return panel;
    }

    public LicencePage()
    {
        _state = Kit.T("", 24, bold: true);
        _message = Kit.T("", 13.5, wrap: true);
        _detail = Kit.T("", 12.5, Kit.Dim, wrap: true);
        _note = Kit.T("", 12.5, Kit.Dim, wrap: true);
        // Typed characters are upper-cased as they are entered, so Activate receives the key in
        // capitals.
        _key = new TextBox { Width = 330, TextAlignment = TextAlignment.Left, CharacterCasing = CharacterCasing.Upper };
        _activate = Btn("Activate");
        _buy = Btn("Buy a licence");
        _check = Btn("Check licence now");
        _deactivate = Btn("Deactivate this PC");
        _manage = Btn("Manage licence online");
        _updateText = Kit.T("", 13, wrap: true);
        _updateCheck = Btn("Check for updates");
        _install = Btn("Download and install");
        _key.Margin = new Thickness(0, 0, 10, 0);

        _keyPanel = Kit.Stack(12,
            Kit.T("Enter the licence key from your purchase email to unlock everything on this PC.", 13, Kit.Dim, wrap: true),
            Line(_key, _activate, _buy));
        _ownerPanel = Kit.Stack(0, Line(_check, _deactivate, _manage));

        _activate.Click += async (_, _) => await Activate();
        // Pressing Enter in the key box runs the same path as the Activate button, including the
        // busy guard.
        _key.KeyDown += async (_, e) => { if (e.Key == System.Windows.Input.Key.Enter) await Activate(); };
        _buy.Click += (_, _) => Open(Licensing.StoreUrl);
        _manage.Click += (_, _) => Open(Licensing.ManageUrl);
        _check.Click += async (_, _) => await Check();
        _deactivate.Click += async (_, _) => await Deactivate();
        _updateCheck.Click += async (_, _) => await CheckUpdate();
        _install.Click += async (_, _) => await Install();

        // Three columns with relative widths 2.2, 0.8 and 0.8; the colour selector below paints
        // column 2 with Kit.Good, column 0 with Kit.Fg and column 1 with Kit.Dim.
        Table table = new(("", 2.2, false), ("After the trial", 0.8, false), ("Licensed", 0.8, false));
        table.SetRows(new[]
        {
            new[] { "Scanning folders and drives for identical files", "No", "Yes" },
            new[] { "Similar photos", "No", "Yes" },
            new[] { "Results, preview, folder comparison and export to CSV", "No", "Yes" },
            new[] { "Auto-select rules and clean-up: Recycle Bin, move to a folder, hard links", "No", "Yes" },
            new[] { "History and undo", "No", "Yes" },
        }, (_, c) => c switch { 2 => Kit.Good, 0 => Kit.Fg, _ => Kit.Dim });

        Content = Kit.Stack(14,
            Kit.Card(Kit.Stack(8, _state, _message, _detail), 16),
            Kit.Card(Kit.Stack(12, _keyPanel, _ownerPanel, _note), 16),
            Kit.Titled("What a licence includes",
                Kit.Stack(12, table,
                    Kit.T("A licence is a one-time purchase for one PC and covers every version released in the following 12 months. The version you have keeps working after that. After the trial Twins shows only a screen for entering a key; what it learned about your files and your clean-up history are kept, so they are there when you decide.", 12, Kit.Faint, wrap: true))),
            Kit.Titled("Updates",
                Kit.Stack(12, _updateText, Line(_updateCheck, _install))));

        _updateText.Text = $"You have version {Licensing.Version}.";
        _install.Visibility = Visibility.Collapsed;

        // Any change announced by Licensing re-renders this page, so a status set elsewhere
        // appears without navigating back.
        Licensing.Changed += Render;
        Render();
    }

    public override void Shown()
    {
        // Clearing the note before Render makes Render collapse it, so messages from an earlier
        // visit don't linger.
        _note.Text = "";
        Render();
        ShowPendingUpdate();
    }

    private void Render()
    {
        LicenceStatus status = Licensing.Status;
        _state.Text = Licensing.ShortLabel(status);
        // A licensed state uses Kit.Good; otherwise a state that can still run uses Kit.Accent,
        // and one that cannot run uses Kit.Watch.
        _state.Foreground = status.State == LicenceState.Licensed ? Kit.Good : status.CanRun ? Kit.Accent : Kit.Watch;

        // Trial and Expired get fixed wording here; every other state shows the status's own
        // message.
        _message.Text = status.State switch
        {
            LicenceState.Trial => "Everything works during the trial. After it ends, Twins stops working until a licence key is entered; nothing on your disk is touched and your history is kept.",
            LicenceState.Expired => "The trial has ended. Enter a licence key to carry on.",
            _ => status.Message,
        };

        List<string> details = new();
        LicenceInfo? licence = status.Licence;
        if (licence is not null)
        {
            details.Add($"Covers versions released until {licence.UpdatesUntil:d MMM yyyy}.");
            // A null OfflineUntil means no offline limit is given, and the text words that as
            // indefinite.
            details.Add(licence.OfflineUntil is { } offline
                ? $"Works without reaching the licence server until {offline.LocalDateTime:d MMM yyyy}; it re-checks by itself when it can."
                : "Works without reaching the licence server indefinitely.");
        }

        if (status.LicenceFileRejected)
        {
            details.Add("A licence file on this PC was not genuine and was ignored.");
        }

        // The details are joined with spaces into one paragraph, and the block is hidden when
        // there are none.
        _detail.Text = string.Join(" ", details);
        _detail.Visibility = details.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

        // The panel shown depends on whether licence data exists, not on State: when a Licence is
        // present, key entry is hidden and the owner buttons are shown.
        bool licensed = status.Licence is not null;
        _keyPanel.Visibility = licensed ? Visibility.Collapsed : Visibility.Visible;
        _ownerPanel.Visibility = licensed ? Visibility.Visible : Visibility.Collapsed;
        _note.Visibility = _note.Text == "" ? Visibility.Collapsed : Visibility.Visible;
    }

    private void Say(string text, bool problem = false)
    {
        _note.Text = text;
        _note.Foreground = problem ? Kit.Bad : Kit.Good;
        // Passing an empty string hides the note, which is how the actions clear an earlier
        // message.
        _note.Visibility = text == "" ? Visibility.Collapsed : Visibility.Visible;
    }

    private static void Open(string url)
    {
        try
        {
            // UseShellExecute hands the URL to the system's default handler; the returned Process,
            // if any, is disposed at once because nothing tracks it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception exception)
        {
            // A link that fails to open is only logged, and the user sees no message.
            Log.Write("Open link: " + exception.Message);
        }
    }

    /// <summary>
    /// Wraps an action in the _busy flag and turns any exception the action doesn't handle itself
    /// into a log entry plus a problem note. The flag is cleared in finally, so a failure cannot
    /// leave the buttons locked.
    /// </summary>
    private async Task Busy(Func<Task> action)
    {
        if (_busy) { return; }
        _busy = true;
        try { await action(); }
        catch (Exception exception) { Log.Write("Licence action: " + exception); Say("Something went wrong: " + exception.Message, problem: true); }
        finally { _busy = false; }
    }

    private Task Activate() => Busy(async () =>
    {
        string key = _key.Text.Trim();
        // An empty or whitespace-only key stops here, before any server call is made.
        if (key == "") { Say("Enter your licence key first.", problem: true); return; }
        Say("");
        ActivationResult result = await Licensing.Client.ActivateAsync(key, CancellationToken.None);
        // The key box is cleared only on success, so a rejected key can be corrected; the returned
        // status is applied in either case.
        if (result.Success) { _key.Clear(); }
        Licensing.Set(result.Status);
        Say(result.Success ? "Activated. Thank you." : result.Message, problem: !result.Success);
    });

    private Task Check() => Busy(async () =>
    {
        CheckResult result = await Licensing.Client.RefreshAsync(true, CancellationToken.None);
        Licensing.Set(result.Status);
        // Outcomes other than these three leave the note as it was, which Say("") has not cleared
        // here.
        switch (result.Outcome)
        {
            case CheckOutcome.Confirmed: Say("Confirmed with the licence server just now."); break;
            case CheckOutcome.ServerUnreachable: Say("The licence server could not be reached, so nothing changed.", problem: true); break;
            case CheckOutcome.Revoked: Say(result.Status.Message, problem: true); break;
        }
    });

    private Task Deactivate() => Busy(async () =>
    {
        // The confirmation runs inside Busy, so other actions stay blocked while the dialog is
        // open; Cancel returns without contacting the server.
        if (MessageBox.Show(Window.GetWindow(this), "Deactivate this PC so the licence can be used on another one?", "Twins", MessageBoxButton.OKCancel) != MessageBoxResult.OK) { return; }
        bool done = await Licensing.Client.DeactivateAsync(CancellationToken.None);
        // The status is reloaded from Licensing rather than taken from the call, and it is applied
        // whether or not the server was reached.
        Licensing.Reload();
        Licensing.Set(Licensing.Status);
        Say(done ? "This PC is deactivated. The licence can now be used on another PC." : "The licence server could not be reached, so this PC is still activated.", problem: !done);
    });

    private void ShowPendingUpdate()
    {
        UpdateInfo? update = Licensing.PendingUpdate;
        if (update is null) { return; }

        // Size is divided by 1,048,576, so 52,428,800 bytes gives "50.0 MB"; TrimEnd drops the
        // trailing newline when the notes are empty.
        _updateText.Text = $"Version {update.Version} is available ({update.Size / (1024.0 * 1024.0):0.0} MB). You have {Licensing.Version}.\n{update.Notes}".TrimEnd();
        _install.Visibility = Visibility.Visible;
    }

    private Task CheckUpdate() => Busy(async () =>
    {
        // Any earlier pending update is discarded first, so a failed check leaves no install
        // button pointing at stale data.
        _install.Visibility = Visibility.Collapsed;
        Licensing.PendingUpdate = null;
        try
        {
            UpdateCheck check = await Licensing.Client.CheckForUpdateAsync(CancellationToken.None);
            Licensing.PendingUpdate = check.Update;
            if (check.Update is not null) { ShowPendingUpdate(); return; }

            _updateText.Text = check.Entitled
                ? "You have the latest version (" + Licensing.Version + ")."
                : $"Version {check.LatestVersion} is out, but your licence's update period has ended. Renew at {check.RenewUrl} to get it. Version {Licensing.Version} keeps working.";
        }
        catch (UpdateVerificationException exception) { _updateText.Text = exception.Message; }
        catch (MintUnreachableException) { _updateText.Text = "The update server could not be reached."; }
    });

    private Task Install() => Busy(async () =>
    {
        UpdateInfo? update = Licensing.PendingUpdate;
        // Nothing happens when no update is pending, for example after a check has cleared it.
        if (update is null) { return; }

        try
        {
            // A Progress created on the UI thread reports back on that thread, so the text can be
            // set directly; a p of 0.42 shows "42%".
            Progress<double> progress = new(p => _updateText.Text = $"Downloading version {update.Version}… {p * 100:0}%");
            string path = await Licensing.Client.DownloadUpdateAsync(update, progress, CancellationToken.None);
            _updateText.Text = "Verified. Installing…";
            // The installer is started before the app quits; if the download or the launch throws,
            // QuitForUpdate is not reached and the app keeps running.
            Licensing.Client.LaunchInstaller(path, update, "/SILENT /SUPPRESSMSGBOXES /NORESTART", false);
            App.QuitForUpdate();
        }
        catch (UpdateVerificationException exception) { _updateText.Text = exception.Message; }
        catch (MintUnreachableException) { _updateText.Text = "The update could not be downloaded. Nothing was installed."; }
        catch (System.ComponentModel.Win32Exception) { _updateText.Text = "The installer could not be started. Nothing was installed."; }
    });
}
