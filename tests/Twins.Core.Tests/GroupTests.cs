/*
 * Checks how a group of duplicates is marked for removal, how AutoSelect picks the copy to keep,
 * how Cleaner.Summarise totals the marked files and how Export writes a group to CSV. The Group
 * helper builds the groups for these tests, each with Id 1 and HashHex "ab". Marking goes through
 * TrySelect, which refuses to mark the last copy still kept.
 */
using Twins.Core;
using Xunit;

namespace Twins.Core.Tests;

public sealed class GroupTests
{
    /// <summary>A group of copies, each (path, size, modified).</summary>
    internal static DupGroup Group(params (string Path, long Size, long Modified)[] files)
    {
        // Id 1 is the number that Export writes in the first column of each row.
        var g = new DupGroup { Id = 1, HashHex = "ab" };
        foreach (var (path, size, modified) in files)
            g.Files.Add(new DupFile { Group = g, Path = path, Size = size, Modified = modified });
        return g;
    }

    [Fact]
    public void The_last_kept_copy_of_a_group_cannot_be_marked()
    {
        var g = Group(("/a/x", 1, 0), ("/b/x", 1, 0), ("/c/x", 1, 0));
        int changes = 0;
        // DupFile.Changed is a static event shared by every group, so only changes from this group
        // are counted, and the handler is removed in finally so that it does not outlive the test.
        void Count(DupFile f) { if (f.Group == g) changes++; }
        DupFile.Changed += Count;
        try
        {
            Assert.True(g.Files[0].TrySelect(true));
            // Marking a file that is already marked returns true but raises no Changed event,
            // which is why changes ends at 2.
            Assert.True(g.Files[0].TrySelect(true));      // already marked: no change
            Assert.True(g.Files[1].TrySelect(true));
            // Marking the third file would leave no copy kept, so it is refused.
            Assert.False(g.Files[2].TrySelect(true));
            Assert.Equal((1, 2, 2), (g.Kept, g.SelectedCount, changes));

            g.ClearSelection();
            Assert.Equal(3, g.Kept);
        }
        finally { DupFile.Changed -= Count; }
    }

    [Fact]
    public void Select_all_leaves_one_copy_in_each_group()
    {
        var groups = new[] { Group(("/a/x", 1, 0), ("/b/x", 1, 0)), Group(("/a/y", 1, 0), ("/b/y", 1, 0), ("/c/y", 1, 0)) };
        // SelectAll marks every copy in each group but one.
        AutoSelect.SelectAll(groups);
        Assert.All(groups, g => Assert.Equal(1, g.Kept));
    }

    [Theory]
    [InlineData(Rule.None, "/d/x (2).jpg")]
    [InlineData(Rule.Newest, "/d/x - Copy.jpg")]
    [InlineData(Rule.Oldest, "/longer/x.jpg")]
    [InlineData(Rule.ShortestPath, "/d/x.jpg")]
    [InlineData(Rule.OriginalName | Rule.Newest, "/d/x.jpg")]
    public void Auto_select_keeps_the_copy_the_rules_choose(Rule rules, string kept)
    {
        // In path order, as the scan sorts a group.
        var g = Group(("/d/x (2).jpg", 1, 20), ("/d/x - Copy.jpg", 1, 30), ("/d/x.jpg", 1, 20), ("/longer/x.jpg", 1, 10));
        // With Rule.None the first copy in path order is kept; Newest keeps the one with time 30
        // and Oldest the one with time 10. ShortestPath keeps /d/x.jpg. OriginalName with Newest
        // also keeps /d/x.jpg even though "x - Copy" is newer, so the name rule decides before the
        // time. Apply returns 1, the number of groups it marked.
        Assert.Equal(1, AutoSelect.Apply([g], rules, ""));
        Assert.Equal([kept], g.Files.Where(f => !f.Selected).Select(f => f.Path));
    }

    [Fact]
    public void Auto_select_keeps_the_name_with_fewer_copy_marks()
    {
        // Both names carry "(2019)", so only the " - Copy" ending tells them apart.
        var g = Group(("D:\\Music\\Album (2019) - Copy.mp3", 1, 0), ("D:\\Music\\Album (2019).mp3", 1, 0));
        Assert.Equal(1, AutoSelect.Apply([g], Rule.OriginalName, ""));
        Assert.Equal(["D:\\Music\\Album (2019).mp3"], g.Files.Where(f => !f.Selected).Select(f => f.Path));
    }

    [Fact]
    public void Auto_select_leaves_a_group_with_no_copy_in_the_preferred_folder()
    {
        // C:\Keep\x is kept even though the other copy is newer, so the preferred folder outranks
        // Newest. C:\Keeper starts with the same text as C:\Keep but is another folder, so the
        // second group is left unmarked.
        var inside = Group(("C:\\Keep\\x", 1, 0), ("C:\\Other\\x", 1, 9));
        var outside = Group(("C:\\Keeper\\y", 1, 0), ("C:\\Other\\y", 1, 0));
        Assert.Equal(1, AutoSelect.Apply([inside, outside], Rule.PreferredFolder | Rule.Newest, "C:\\Keep"));
        Assert.Equal([false, true], inside.Files.Select(f => f.Selected));
        Assert.Equal(0, outside.SelectedCount);
    }

    [Fact]
    public void Summarise_counts_the_marked_files_by_folder()
    {
        var a = Group(("/keep/x", 5, 0), ("/big/x", 5, 0), ("/small/x", 5, 0));
        var b = Group(("/keep/y", 7, 0), ("/big/y", 7, 0));
        var none = Group(("/keep/z", 9, 0), ("/big/z", 9, 0));
        a.Files[1].TrySelect(true); a.Files[2].TrySelect(true); b.Files[1].TrySelect(true);

        // Three files are marked (5 + 5 + 7 = 17 bytes) in two groups; the group with nothing
        // marked is not counted. Folders groups them by parent folder: /big holds 2 files (5 + 7 =
        // 12), /small holds 1 file (5).
        var s = Cleaner.Summarise([a, b, none], CleanAction.Move);
        Assert.Equal((CleanAction.Move, 3, 17L, 2, 0), (s.Action, s.Files, s.Bytes, s.Groups, s.CannotLink));
        Assert.Equal([("/big", 2, 12L), ("/small", 1, 5L)], s.Folders);
    }

    [Fact]
    public void Summarise_counts_similar_photos_as_unlinkable()
    {
        // Similar photos have different bytes, so a marked file in such a group cannot become a
        // hard link; it counts in CannotLink and not in Files or Groups.
        var g = new DupGroup { Similar = true };
        g.Files.Add(new DupFile { Group = g, Path = "/a/x.jpg", Size = 5 });
        g.Files.Add(new DupFile { Group = g, Path = "/b/y.jpg", Size = 6 });
        g.Files[1].TrySelect(true);

        var s = Cleaner.Summarise([g], CleanAction.HardLink);
        Assert.Equal((0, 0, 1), (s.Files, s.Groups, s.CannotLink));
    }

    [Fact]
    public void Export_writes_one_row_per_file_and_quotes_commas()
    {
        var g = Group(("/a/one, two.txt", 3, 0), ("/b/x.txt", 3, 0));
        g.Files[1].TrySelect(true);
        var file = Path.GetTempFileName();
        try
        {
            // Export returns 2 rows, one per file; the file holds 3 lines, a header and those
            // rows. A path with a comma is quoted, the plain one is not.
            Assert.Equal(2, Export.Groups([g], file));
            var lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("1,Keep,\"/a/one, two.txt\",3,", lines[1]);
            Assert.StartsWith("1,Remove,/b/x.txt,3,", lines[2]);
        }
        finally { File.Delete(file); }
    }
}
