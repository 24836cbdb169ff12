/*
 * Checks that Db keeps settings, cached hashes and the clean-up history between connections. The
 * constructor points XDG_DATA_HOME at a fresh temporary folder and asserts that Paths.DataDir now
 * lies inside it, so every Db opened by a test works on its own files. Dispose releases pooled
 * SQLite connections before deleting that folder.
 */
using Microsoft.Data.Sqlite;
using Twins.Core;
using Xunit;

namespace Twins.Core.Tests;

/// <summary>
/// Each test gets its own data folder: Paths reads the local application data folder, which
/// XDG_DATA_HOME moves here. Where it does not (Windows), the test fails before any Db is opened.
/// </summary>
public sealed class DbTests : IDisposable
{
    private readonly string _home = Directory.CreateTempSubdirectory("twins-db-").FullName;

    public DbTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _home);
        Assert.StartsWith(_home, Paths.DataDir);
    }

    public void Dispose()
    {
        // Pooled connections can keep the database file open, which would make the recursive
        // delete below fail; clearing the pools first releases them.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_home, true);
    }

    [Fact]
    public void Settings_are_kept_and_a_bad_stored_value_gives_the_defaults()
    {
        // Two separate Db instances are used so the second one reads what the first saved to disk,
        // not anything held in memory.
        using (var db = new Db())
        {
            // A fresh database gives the default settings, in which VerifyBytes is true.
            Assert.True(db.LoadSettings().VerifyBytes);
            db.SaveSettings(new Settings { Roots = ["D:\\Photos"], Rules = (int)Rule.Newest, VerifyBytes = false });
        }
        using (var db = new Db())
        {
            var s = db.LoadSettings();
            Assert.Equal(["D:\\Photos"], s.Roots);
            Assert.Equal((int)Rule.Newest, s.Rules);
            Assert.False(s.VerifyBytes);

            // Storing a value that is not valid settings under the "settings" key must make
            // LoadSettings fall back to the defaults, where SimilarityPct is 90, instead of
            // throwing.
            db.SetState("settings", "not settings");
            Assert.Equal(90, db.LoadSettings().SimilarityPct);
        }
    }

    private static FileItem Item(string name, long modified) =>
        new() { Dir = new Dir("C:\\a"), Name = name, Size = 10, Modified = modified };

    [Fact]
    public void Hash_cache_hits_only_when_size_and_time_match()
    {
        using var db = new Db();
        var full = new Hash(1, 2, 3, 4);
        var saved = Item("x.jpg", 5);
        saved.Partial = saved.Full = full;
        // Only this item carries photo data and is marked Dirty; SaveHashes is expected to clear
        // Dirty once the row is written.
        saved.PHash = 7; saved.DHash = 8; saved.PixelW = 640; saved.PixelH = 480; saved.Dirty = true;
        var plain = Item("y.bin", 5);
        plain.Full = full;
        db.SaveHashes([saved, plain]);
        Assert.False(saved.Dirty);
        Assert.Equal(2, db.HashCount());

        // Case is ignored in the path, as Windows ignores it.
        var same = Item("X.JPG", 5);
        var changed = Item("x.jpg", 6);
        var noPhoto = Item("y.bin", 5);
        // Two of the three hit: "X.JPG" matches x.jpg despite its case, and y.bin matches on size
        // and time; x.jpg with Modified 6 instead of 5 misses and stays without a Full hash.
        Assert.Equal(2, db.LoadHashes([same, changed, noPhoto]));
        Assert.Equal(full, same.Full);
        Assert.Equal((7UL, 8UL, 640, 480), (same.PHash!.Value, same.DHash, same.PixelW, same.PixelH));
        Assert.Null(changed.Full);
        // y.bin hits the cache, but it was saved with no PHash, so none comes back.
        Assert.Null(noPhoto.PHash);

        // The key is the full path, the Dir and Name joined by a backslash; forgetting it drops
        // the count from 2 to 1.
        db.ForgetHashes(["C:\\a\\x.jpg"]);
        Assert.Equal(1, db.HashCount());
        db.ClearHashes();
        Assert.Equal(0, db.HashCount());
    }

    [Fact]
    public void Clean_up_history_keeps_its_items_and_the_undone_mark()
    {
        using var db = new Db();
        long first = db.AddCleanup("Recycle", "", [new CleanupItem(0, "C:\\a\\x", "Recycle Bin", 3, "recycled")]);
        long second = db.AddCleanup("Move", "D:\\M",
            [new CleanupItem(0, "C:\\a\\y", "D:\\M\\C\\a\\y", 4, "moved"),
             new CleanupItem(0, "C:\\a\\z", "D:\\M\\C\\a\\z", 5, "moved")]);

        var rows = db.Cleanups();
        // Cleanups lists the newest clean-up first.
        Assert.Equal([second, first], rows.Select(r => r.Id));
        // Files and Bytes are totals over the items (2 files, 4 + 5 = 9 bytes), and UndoneTs stays
        // 0 until the clean-up is marked undone.
        Assert.Equal(("Move", "D:\\M", 2L, 9L, 0L), (rows[0].Action, rows[0].Dest, rows[0].Files, rows[0].Bytes, rows[0].UndoneTs));

        var items = db.CleanupItems(second);
        Assert.Equal(["C:\\a\\y", "C:\\a\\z"], items.Select(i => i.Source));
        db.SetItemStatus(items[0].Id, "restored");
        db.MarkUndone(second);

        // Only the item whose status was set changes; the other keeps its "moved" status.
        Assert.Equal(["restored", "moved"], db.CleanupItems(second).Select(i => i.Status));
        rows = db.Cleanups();
        Assert.True(rows[0].UndoneTs > 0);
        // MarkUndone stamps only the clean-up it was given; the older one keeps 0.
        Assert.Equal(0, rows[1].UndoneTs);
    }
}
