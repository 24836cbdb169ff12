/*
 * Checks three Finder and Kinds helpers: folding several paths of one file into a single item,
 * comparing two files byte for byte, and sorting file names into kinds by extension. Items are
 * built in memory; only the byte comparison writes real files, in a temporary folder that is
 * deleted afterwards.
 */
using Twins.Core;
using Xunit;

namespace Twins.Core.Tests;

public sealed class FinderTests
{
    private static FileItem Item(string dir, string name, ulong index) =>
        new() { Dir = new Dir(dir), Name = name, Size = 4, Id = new FileId(1, index) };

    [Fact]
    public void Fold_links_keeps_the_first_path_of_each_file_with_the_others_as_links()
    {
        var result = new ScanResult();
        // Three items share FileId (1, 7) and so count as one file; the item with index 8 stands
        // alone.
        var kept = Finder.FoldLinks([Item("C:\\b", "x", 7), Item("C:\\A", "x", 7), Item("C:\\a", "y", 7), Item("C:\\c", "z", 8)], result);

        // C:\A\x is kept because it sorts first ordinally, with uppercase 'A' before lowercase
        // 'a'; the other two paths of that file become its Links, and HardLinked counts those 2
        // extra paths.
        Assert.Equal(["C:\\A\\x", "C:\\c\\z"], kept.Select(f => f.Path));
        Assert.Equal(["C:\\a\\y", "C:\\b\\x"], kept[0].Links);
        Assert.Null(kept[1].Links);
        Assert.Equal(2, result.HardLinked);
    }

    [Fact]
    public void Same_bytes_compares_length_and_every_piece()
    {
        var dir = Directory.CreateTempSubdirectory("twins-bytes-").FullName;
        try
        {
            // Over one read of 1 MiB, with the difference in the last piece.
            var data = new byte[(1 << 20) + 10];
            new Random(1).NextBytes(data);
            string a = Path.Combine(dir, "a"), b = Path.Combine(dir, "b"), c = Path.Combine(dir, "c"), d = Path.Combine(dir, "d");
            File.WriteAllBytes(a, data);
            File.WriteAllBytes(b, data);
            // c is one byte shorter than a, so it differs in length only.
            File.WriteAllBytes(c, data[..^1]);
            // Flipping the lowest bit of the last byte gives d the same length as a but a
            // different final piece.
            data[^1] ^= 1;
            File.WriteAllBytes(d, data);

            Assert.True(Finder.SameBytes(a, b));
            Assert.False(Finder.SameBytes(a, c));
            Assert.False(Finder.SameBytes(a, d));
        }
        finally { Directory.Delete(dir, true); }
    }

    /// <summary>
    /// IMG.JPG shows that case is ignored; raw.cr2 is a photo that cannot be decoded; a.tar.gz
    /// counts by its .gz ending; ".jpg", with nothing before the dot, is Other yet still decodable.
    /// </summary>
    [Theory]
    [InlineData("IMG.JPG", Kind.Photo, true)]
    [InlineData("raw.cr2", Kind.Photo, false)]
    [InlineData("clip.mkv", Kind.Video, false)]
    [InlineData("a.tar.gz", Kind.Archive, false)]
    [InlineData(".jpg", Kind.Other, true)]
    [InlineData("README", Kind.Other, false)]
    public void Kinds_come_from_the_last_extension(string name, Kind kind, bool decodable)
    {
        Assert.Equal(kind, Kinds.Of(name));
        Assert.Equal(decodable, Kinds.Decodable(name));
    }
}
