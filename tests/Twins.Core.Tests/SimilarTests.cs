/*
 * Checks that Similar.Cluster groups photos whose hashes and average colour are close enough for
 * the given percentage, that it joins photos through a shared neighbour, and that it stops when
 * cancelled. Each photo is built in memory in the folder /p at 4 × 3 pixels.
 */
using Twins.Core;
using Xunit;

namespace Twins.Core.Tests;

public sealed class SimilarTests
{
    private static FileItem Photo(string name, ulong phash, ulong dhash, int rgb, long size = 100) =>
        new() { Dir = new Dir("/p"), Name = name, Size = size, PHash = phash, DHash = dhash, Rgb = rgb, PixelW = 4, PixelH = 3 };

    [Fact]
    public void Cluster_groups_photos_by_their_hashes_and_colour()
    {
        var photos = new[]
        {
            Photo("b.jpg", 0xFF, 0xF0, 0x808080),
            Photo("a.jpg", 0xFF, 0xF0, 0x808080),
            Photo("c.jpg", 0xFE, 0xF0, 0x808080, 120),   // one bit and a size apart
            Photo("d.jpg", ~0xFFUL, 0xF0, 0x808080),     // most bits apart
            Photo("e.jpg", 0xFF, 0xF0, 0x000000),        // another colour
        };

        // At 90 only a, b and c form a group: d differs in most PHash bits and e in colour. Files
        // are sorted by path; a and b are identical copies, and c, one PHash bit apart, is 99%
        // alike.
        var g = Assert.Single(Similar.Cluster(photos, 90, default));
        Assert.True(g.Similar);
        Assert.False(g.AllIdentical);
        Assert.Equal(["/p\\a.jpg", "/p\\b.jpg", "/p\\c.jpg"], g.Files.Select(f => f.Path));
        Assert.Equal(["identical copy", "identical copy", "99% alike"], g.Files.Select(f => f.Match));
        Assert.Equal("4 × 3", g.Files[0].Pixels);

        // At 100 only the two exact matches a and b remain, so the group is all identical.
        g = Assert.Single(Similar.Cluster(photos, 100, default));
        Assert.True(g.AllIdentical);
        Assert.Equal(2, g.Files.Count);
    }

    [Fact]
    public void Cluster_joins_photos_alike_through_a_third()
    {
        var photos = new[]
        {
            Photo("a.jpg", 0, 0, 0),
            Photo("b.jpg", 0b111111, 0, 0),
            Photo("c.jpg", 0b111111_111111, 0, 0),
        };
        // a and b differ in 6 bits, b and c in another 6, and a and c in 12; at 95 all three still
        // end up in one group, joined through b. A token that is already cancelled makes Cluster
        // throw OperationCanceledException.
        Assert.Equal(3, Assert.Single(Similar.Cluster(photos, 95, default)).Files.Count);
        Assert.Throws<OperationCanceledException>(() => Similar.Cluster(photos, 95, new CancellationToken(true)));
    }
}
