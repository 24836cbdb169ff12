/*
 * Stores the app's persistent data in one SQLite file: JSON-serialized key-value state (including
 * settings), a per-path cache of file hashes, and a history of cleanups with their per-file items.
 * The constructor opens the single connection, sets journal options and creates any missing
 * tables, so each later call can assume the schema exists. Every query runs while holding _gate,
 * so calls from several threads take turns on the one connection. LoadHashes copies cached values
 * onto FileItems only when size and modification time still match, and SaveHashes writes them
 * back. AddCleanup records a cleanup and its items together; SetItemStatus and MarkUndone update
 * them afterwards.
 */
using Microsoft.Data.Sqlite;
using System.IO;
using System.Text.Json;

namespace Twins.Core;

/// <summary>sqlite: hash cache, cleanup history, key-value state. One connection, serialized with a lock.</summary>
public sealed class Db : IDisposable
{
    private readonly SqliteConnection _c;
    /// <summary>
    /// Serializes all use of _c; Cmd does not lock, so every caller of Cmd must already hold this.
    /// </summary>
    private readonly object _gate = new();

    public Db()
    {
        Paths.EnsureDataDir();
        _c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Paths.DbFile }.ToString());
        _c.Open();
        // WAL mode keeps a separate -wal file beside the database, which FileSize adds in;
        // busy_timeout makes SQLite wait up to 5000 ms for a lock before failing.
        Exec("PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL; PRAGMA busy_timeout=5000;");
        // hashes.path uses COLLATE NOCASE, so lookups and replacements treat paths differing only
        // in letter case as one row; cleanups.undone_ts stays 0 until MarkUndone sets it.
        Exec("""
            CREATE TABLE IF NOT EXISTS state (key TEXT PRIMARY KEY, value TEXT NOT NULL);
            CREATE TABLE IF NOT EXISTS hashes (path TEXT PRIMARY KEY COLLATE NOCASE, size INTEGER NOT NULL, mtime INTEGER NOT NULL,
                partial BLOB, full BLOB, phash INTEGER, dhash INTEGER NOT NULL DEFAULT 0, rgb INTEGER NOT NULL DEFAULT 0,
                pw INTEGER NOT NULL DEFAULT 0, ph INTEGER NOT NULL DEFAULT 0, seen INTEGER NOT NULL) WITHOUT ROWID;
            CREATE TABLE IF NOT EXISTS cleanups (id INTEGER PRIMARY KEY AUTOINCREMENT, ts INTEGER NOT NULL, action TEXT NOT NULL, dest TEXT NOT NULL,
                files INTEGER NOT NULL, bytes INTEGER NOT NULL, undone_ts INTEGER NOT NULL DEFAULT 0);
            CREATE TABLE IF NOT EXISTS cleanup_items (id INTEGER PRIMARY KEY AUTOINCREMENT, cleanup_id INTEGER NOT NULL, source TEXT NOT NULL, target TEXT NOT NULL,
                size INTEGER NOT NULL, status TEXT NOT NULL);
            CREATE INDEX IF NOT EXISTS cleanup_items_cleanup ON cleanup_items (cleanup_id);
            """);
    }

    public void Dispose() => _c.Dispose();

    /// <summary>
    /// Builds a command on the shared connection and maps null argument values to DBNull.Value so
    /// they bind as SQL NULL.
    /// </summary>
    private SqliteCommand Cmd(string sql, params (string, object?)[] args)
    {
        var cmd = _c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (k, v) in args) cmd.Parameters.AddWithValue(k, v ?? DBNull.Value);
        return cmd;
    }

    private void Exec(string sql, params (string, object?)[] args)
    {
        lock (_gate) { using var cmd = Cmd(sql, args); cmd.ExecuteNonQuery(); }
    }

    // ---------- state ----------

    public void SetState<T>(string key, T value)
        => Exec("INSERT INTO state (key, value) VALUES (@k, @v) ON CONFLICT(key) DO UPDATE SET value = excluded.value",
                ("@k", key), ("@v", JsonSerializer.Serialize(value)));

    /// <summary>
    /// Returns null when the key is missing, the stored value is not text, or the JSON fails to
    /// deserialize into T, so unreadable state behaves like absent state.
    /// </summary>
    public T? GetState<T>(string key) where T : class
    {
        lock (_gate)
        {
            using var cmd = Cmd("SELECT value FROM state WHERE key = @k", ("@k", key));
            if (cmd.ExecuteScalar() is not string json) return null;
            try { return JsonSerializer.Deserialize<T>(json); } catch { return null; }
        }
    }

    /// <summary>
    /// A missing or unreadable settings entry yields a fresh default Settings object.
    /// </summary>
    public Settings LoadSettings() => GetState<Settings>("settings") ?? new Settings();
    public void SaveSettings(Settings s) => SetState("settings", s);

    // ---------- hash cache ----------

    /// <summary>Load cached hashes into files where path+size+mtime still match. Returns hits.</summary>
    public int LoadHashes(IReadOnlyCollection<FileItem> files)
    {
        int hits = 0;
        lock (_gate)
        {
            // One transaction and one reused command cover every lookup; only the @p value changes
            // per file.
            using var tx = _c.BeginTransaction();
            using var cmd = Cmd("SELECT size, mtime, partial, full, phash, pw, ph, dhash, rgb FROM hashes WHERE path = @p");
            cmd.Transaction = tx;
            var p = cmd.Parameters.Add("@p", SqliteType.Text);
            foreach (var f in files)
            {
                p.Value = f.Path;
                using var r = cmd.ExecuteReader();
                // A row counts only if size and mtime both match; e.g. a file with the same size
                // but a newer mtime is skipped and its fields are left untouched.
                if (!r.Read() || r.GetInt64(0) != f.Size || r.GetInt64(1) != f.Modified) continue;
                // Only 32-byte blobs are accepted; a blob of any other length leaves that hash
                // unset while the row still counts as a hit.
                if (!r.IsDBNull(2) && r.GetFieldValue<byte[]>(2) is { Length: 32 } b1) f.Partial = Hash.From(b1);
                if (!r.IsDBNull(3) && r.GetFieldValue<byte[]>(3) is { Length: 32 } b2) f.Full = Hash.From(b2);
                // The image fields are read only when phash is non-NULL, matching SaveHashes,
                // which writes NULL when PHash is null.
                if (!r.IsDBNull(4))
                {
                    // The unsigned hash is stored as a signed 64-bit integer and cast back, which
                    // keeps the bit pattern, so values above long.MaxValue round-trip as negative
                    // numbers in the table.
                    f.PHash = (ulong)r.GetInt64(4);
                    f.PixelW = r.GetInt32(5);
                    f.PixelH = r.GetInt32(6);
                    f.DHash = (ulong)r.GetInt64(7);
                    f.Rgb = r.GetInt32(8);
                }
                // A hit means the row matched size and mtime, even if it carried no hash values.
                hits++;
            }
            tx.Commit();
        }
        return hits;
    }

    public void SaveHashes(IEnumerable<FileItem> files)
    {
        // Read once, so every row written by this call gets the same seen value.
        long now = Fmt.Now;
        lock (_gate)
        {
            using var tx = _c.BeginTransaction();
            // INSERT OR REPLACE overwrites any existing row for the same path, whatever its letter
            // case.
            using var cmd = Cmd("""
                INSERT OR REPLACE INTO hashes (path, size, mtime, partial, full, phash, dhash, rgb, pw, ph, seen)
                VALUES (@p, @s, @m, @partial, @full, @phash, @dhash, @rgb, @pw, @ph, @seen)
                """);
            cmd.Transaction = tx;
            var p = cmd.Parameters.Add("@p", SqliteType.Text);
            var s = cmd.Parameters.Add("@s", SqliteType.Integer);
            var m = cmd.Parameters.Add("@m", SqliteType.Integer);
            var partial = cmd.Parameters.Add("@partial", SqliteType.Blob);
            var full = cmd.Parameters.Add("@full", SqliteType.Blob);
            var phash = cmd.Parameters.Add("@phash", SqliteType.Integer);
            var dhash = cmd.Parameters.Add("@dhash", SqliteType.Integer);
            var rgb = cmd.Parameters.Add("@rgb", SqliteType.Integer);
            var pw = cmd.Parameters.Add("@pw", SqliteType.Integer);
            var ph = cmd.Parameters.Add("@ph", SqliteType.Integer);
            cmd.Parameters.AddWithValue("@seen", now);
            foreach (var f in files)
            {
                p.Value = f.Path;
                s.Value = f.Size;
                m.Value = f.Modified;
                partial.Value = (object?)f.Partial?.Bytes() ?? DBNull.Value;
                full.Value = (object?)f.Full?.Bytes() ?? DBNull.Value;
                // A null PHash becomes NULL rather than 0, which is the marker LoadHashes uses to
                // skip the image fields.
                phash.Value = f.PHash != null ? (long)f.PHash.Value : DBNull.Value;
                dhash.Value = (long)f.DHash;
                rgb.Value = f.Rgb;
                pw.Value = f.PixelW;
                ph.Value = f.PixelH;
                cmd.ExecuteNonQuery();
                // Each file is marked clean as soon as its row is written.
                f.Dirty = false;
            }
            tx.Commit();
        }
    }

    /// <summary>
    /// Deletes each given path's cached row in one transaction; paths with no row delete nothing.
    /// </summary>
    public void ForgetHashes(IEnumerable<string> paths)
    {
        lock (_gate)
        {
            using var tx = _c.BeginTransaction();
            using var cmd = Cmd("DELETE FROM hashes WHERE path = @p");
            cmd.Transaction = tx;
            var p = cmd.Parameters.Add("@p", SqliteType.Text);
            foreach (var path in paths)
            {
                p.Value = path;
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
    }

    public long HashCount()
    {
        // SQLite returns count(*) as a 64-bit integer, hence the direct cast to long.
        lock (_gate) { using var cmd = Cmd("SELECT count(*) FROM hashes"); return (long)cmd.ExecuteScalar()!; }
    }

    public void ClearHashes() => Exec("DELETE FROM hashes");

    // ---------- cleanup history ----------

    public long AddCleanup(string action, string dest, IReadOnlyList<CleanupItem> items)
    {
        // The header and all its items are written in one transaction; e.g. two items of 100 and
        // 250 bytes give files = 2 and bytes = 350.
        lock (_gate)
        {
            using var tx = _c.BeginTransaction();
            long id;
            using (var cmd = Cmd("INSERT INTO cleanups (ts, action, dest, files, bytes) VALUES (@ts, @a, @d, @f, @b); SELECT last_insert_rowid();",
                ("@ts", Fmt.Now), ("@a", action), ("@d", dest), ("@f", items.Count), ("@b", items.Sum(i => i.Size))))
            {
                cmd.Transaction = tx;
                // last_insert_rowid() returns the new cleanups id, which becomes cleanup_id for
                // every item row below.
                id = (long)cmd.ExecuteScalar()!;
            }
            using (var cmd = Cmd("INSERT INTO cleanup_items (cleanup_id, source, target, size, status) VALUES (@c, @s, @t, @z, @st)"))
            {
                cmd.Transaction = tx;
                cmd.Parameters.AddWithValue("@c", id);
                var s = cmd.Parameters.Add("@s", SqliteType.Text);
                var t = cmd.Parameters.Add("@t", SqliteType.Text);
                var z = cmd.Parameters.Add("@z", SqliteType.Integer);
                var st = cmd.Parameters.Add("@st", SqliteType.Text);
                foreach (var i in items)
                {
                    s.Value = i.Source;
                    t.Value = i.Target;
                    z.Value = i.Size;
                    st.Value = i.Status;
                    cmd.ExecuteNonQuery();
                }
            }
            tx.Commit();
            return id;
        }
    }

    public List<CleanupRow> Cleanups()
    {
        var list = new List<CleanupRow>();
        lock (_gate)
        {
            // Newest cleanups come first because ids only increase.
            using var cmd = Cmd("SELECT id, ts, action, dest, files, bytes, undone_ts FROM cleanups ORDER BY id DESC");
            using var r = cmd.ExecuteReader();
            while (r.Read())
                list.Add(new CleanupRow { Id = r.GetInt64(0), Ts = r.GetInt64(1), Action = r.GetString(2), Dest = r.GetString(3),
                    Files = r.GetInt64(4), Bytes = r.GetInt64(5), UndoneTs = r.GetInt64(6) });
        }
        return list;
    }

    public List<CleanupItem> CleanupItems(long cleanupId)
    {
        var list = new List<CleanupItem>();
        lock (_gate)
        {
            // Items are returned in the order AddCleanup inserted them.
            using var cmd = Cmd("SELECT id, source, target, size, status FROM cleanup_items WHERE cleanup_id = @c ORDER BY id", ("@c", cleanupId));
            using var r = cmd.ExecuteReader();
            while (r.Read())
                list.Add(new CleanupItem(r.GetInt64(0), r.GetString(1), r.GetString(2), r.GetInt64(3), r.GetString(4)));
        }
        return list;
    }

    /// <summary>
    /// Updates one item row by its own id, not by its cleanup id.
    /// </summary>
    public void SetItemStatus(long itemId, string status) => Exec("UPDATE cleanup_items SET status = @s WHERE id = @i", ("@s", status), ("@i", itemId));
    /// <summary>
    /// Sets undone_ts to the current time; a value of 0 means the cleanup has not been undone.
    /// </summary>
    public void MarkUndone(long cleanupId) => Exec("UPDATE cleanups SET undone_ts = @t WHERE id = @i", ("@t", Fmt.Now), ("@i", cleanupId));

    /// <summary>
    /// Static and lock-free: it reads file sizes from disk, adding the main file and its -wal file
    /// and counting a missing one as 0.
    /// </summary>
    public static long FileSize()
    {
        long total = 0;
        foreach (var suffix in new[] { "", "-wal" })
        {
            var fi = new FileInfo(Paths.DbFile + suffix);
            if (fi.Exists) total += fi.Length;
        }
        return total;
    }
}
