/*
 * Shows the settings for theme and byte-for-byte verification, along with the store of remembered
 * file fingerprints. Every change reloads the settings from Session.Data, alters one field and
 * saves them back. This way one control never writes back a stale copy that would undo the other
 * control's change. The cache summary is recomputed whenever the page is shown and after the store
 * is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using Twins.Core;

namespace Twins.Ui;

public sealed class SettingsPage : PageBase
{
    public override string Title => "Settings";

    private readonly TextBlock _cache = Kit.T("", 13, Kit.Dim, wrap: true);
    private readonly CheckBox _verify = Kit.Check("Compare each file byte for byte with the copy that stays, just before it is removed", false);

    public SettingsPage()
    {
        var settings = Session.Data.LoadSettings();

        // Pill indexes 0–2 map to the stored strings "system", "light" and "dark". Any other
        // stored value selects index 0.
        var appearance = Kit.Pills(
            new[] { ("Same as Windows", 0), ("Light", 1), ("Dark", 2) },
            settings.Theme switch { "light" => 1, "dark" => 2, _ => 0 },
            v =>
            {
                // Reloads rather than reusing the settings read in the constructor, so a verify
                // change saved since then is not overwritten.
                var current = Session.Data.LoadSettings();
                current.Theme = v switch { 1 => "light", 2 => "dark", _ => "system" };
                Session.Data.SaveSettings(current);
                // While App.ThemeForced is set, the choice is saved but not applied to the running
                // window.
                if (!App.ThemeForced) Kit.ApplyTheme(current.Theme);
            });

        // Set before the Click handler is attached. Click fires only on user toggles, so setting
        // the initial state here saves nothing.
        _verify.IsChecked = settings.VerifyBytes;
        _verify.Click += (_, _) =>
        {
            var current = Session.Data.LoadSettings();
            current.VerifyBytes = _verify.IsChecked == true;
            Session.Data.SaveSettings(current);
        };

        var forget = Kit.Ghost("Forget what earlier scans learned");
        forget.HorizontalAlignment = HorizontalAlignment.Left;
        forget.Click += (_, _) =>
        {
            // Refused while a scan runs. Unlike Undo, this does not check Busy.
            if (!Session.Allowed() || Session.Scanning) return;
            Session.Data.ClearHashes();
            ShowCache();
        };

        var open = Kit.Ghost("Open the data folder");
        open.HorizontalAlignment = HorizontalAlignment.Left;
        open.Click += (_, _) => Kit.OpenPath(Paths.DataDir);

        Content = Kit.Stack(14,
            Kit.Titled("Appearance", appearance),
            Kit.Titled("Safety", Kit.Stack(8,
                _verify,
                Kit.T("On, a clean-up reads every file it is about to remove once more and compares it with the copy " +
                      "being kept, so nothing goes on the strength of a remembered scan alone. It makes a clean-up " +
                      "slower, by about the time it takes to read the files. Replacing with hard links always does " +
                      "this, whatever is set here.", 12, Kit.Faint, wrap: true))),
            Kit.Titled("What earlier scans learned", Kit.Stack(10,
                _cache,
                Kit.T("Twins remembers each file's fingerprint together with its path, size and modified time. A " +
                      "later scan reads a file again only when one of those has changed. Forgetting this is " +
                      "harmless: the next scan simply reads everything again.", 12, Kit.Faint, wrap: true),
                Kit.Inline(8, forget, open))),
            Kit.Titled("About", Kit.T($"Twins {Licensing.Version}. Finds identical files, and optionally similar " +
                                      "photos, and helps remove the extras safely. Twins never deletes anything " +
                                      "outright.", 13, Kit.Dim, wrap: true)));
    }

    public override void Shown() => ShowCache();

    /// <summary>
    /// Combines the number of remembered hashes with the database file's size and path. It is
    /// refreshed on Shown and after forgetting.
    /// </summary>
    private void ShowCache() =>
        _cache.Text = $"{Fmt.Count(Session.Data.HashCount(), "file", "files")} remembered, in " +
                      $"{Fmt.Size(Db.FileSize())} at {Paths.DbFile}.";
}
