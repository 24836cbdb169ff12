using System.IO;
using System.Numerics;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Twins.Core;

/// <summary>
/// Photos that look alike. Each picture is read once, through the Windows codecs, into a
/// perceptual hash (the low frequencies of a 32×32 grey copy), a difference hash (a 9×8 grey
/// copy) and its mean colour; pictures are then compared on those alone.
/// </summary>
public static class Similar
{
    private const int Side = 32;

    /// <summary>The fingerprint of a picture, or null when it cannot be decoded.</summary>
    public static (ulong PHash, ulong DHash, int Rgb, int Width, int Height)? Fingerprint(string path)
    {
        try
        {
            using var stream = File.OpenRead(path);
            // The header alone gives the real size; the pixels are decoded straight to 32×32.
            var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.IgnoreColorProfile,
                                             BitmapCacheOption.None).Frames[0];
            int width = frame.PixelWidth, height = frame.PixelHeight;

            stream.Position = 0;
            var small = new BitmapImage();
            small.BeginInit();
            small.StreamSource = stream;
            small.CacheOption = BitmapCacheOption.OnLoad;
            small.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            small.DecodePixelWidth = Side;
            small.DecodePixelHeight = Side;
            small.EndInit();
            var px = new byte[Side * Side * 4];
            new FormatConvertedBitmap(small, PixelFormats.Bgr32, null, 0).CopyPixels(px, Side * 4, 0);

            var grey = new double[Side, Side];
            long r = 0, g = 0, b = 0;
            for (int y = 0; y < Side; y++)
            for (int x = 0; x < Side; x++)
            {
                int i = (y * Side + x) * 4;
                b += px[i]; g += px[i + 1]; r += px[i + 2];
                grey[x, y] = 0.114 * px[i] + 0.587 * px[i + 1] + 0.299 * px[i + 2];
            }
            const int n = Side * Side;
            int rgb = (int)(r / n) << 16 | (int)(g / n) << 8 | (int)(b / n);
            return (PHash(grey), DHash(grey), rgb, width, height);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>The 8×8 lowest frequencies of the cosine transform, leaving out the average, each above or below their median.</summary>
    private static ulong PHash(double[,] grey)
    {
        var cos = new double[9, Side];
        for (int u = 1; u <= 8; u++)
        for (int x = 0; x < Side; x++)
            cos[u, x] = Math.Cos((2 * x + 1) * u * Math.PI / (2 * Side));

        var rows = new double[Side, 9];
        for (int y = 0; y < Side; y++)
        for (int u = 1; u <= 8; u++)
            for (int x = 0; x < Side; x++)
                rows[y, u] += grey[x, y] * cos[u, x];

        var c = new double[64];
        for (int u = 1; u <= 8; u++)
        for (int v = 1; v <= 8; v++)
            for (int y = 0; y < Side; y++)
                c[(u - 1) * 8 + v - 1] += rows[y, u] * cos[v, y];

        var sorted = c.Order().ToArray();
        double median = (sorted[31] + sorted[32]) / 2;
        ulong bits = 0;
        for (int i = 0; i < 64; i++)
            if (c[i] > median) bits |= 1UL << i;
        return bits;
    }

    /// <summary>A 9×8 grey copy, each cell brighter or not than the one to its right.</summary>
    private static ulong DHash(double[,] grey)
    {
        var cells = new double[9, 8];
        for (int cx = 0; cx < 9; cx++)
        for (int cy = 0; cy < 8; cy++)
        {
            int x0 = cx * Side / 9, x1 = (cx + 1) * Side / 9, y0 = cy * Side / 8, y1 = (cy + 1) * Side / 8;
            for (int x = x0; x < x1; x++)
            for (int y = y0; y < y1; y++)
                cells[cx, cy] += grey[x, y] / ((x1 - x0) * (y1 - y0));
        }
        ulong bits = 0;
        for (int cy = 0; cy < 8; cy++)
        for (int cx = 0; cx < 8; cx++)
            if (cells[cx, cy] > cells[cx + 1, cy]) bits |= 1UL << (cy * 8 + cx);
        return bits;
    }

    /// <summary>
    /// How alike two fingerprinted photos are, 0 to 100: the share of the 128 hash bits they
    /// agree on, lowered by the difference between their mean colours.
    /// </summary>
    private static double Score(FileItem a, FileItem b)
    {
        int bits = BitOperations.PopCount(a.PHash!.Value ^ b.PHash!.Value) + BitOperations.PopCount(a.DHash ^ b.DHash);
        int colour = Math.Abs((a.Rgb >> 16 & 255) - (b.Rgb >> 16 & 255))
                   + Math.Abs((a.Rgb >> 8 & 255) - (b.Rgb >> 8 & 255))
                   + Math.Abs((a.Rgb & 255) - (b.Rgb & 255));
        return Math.Min(100d * (128 - bits) / 128, 100d * (765 - colour) / 765);
    }

    /// <summary>Same size and same fingerprint: the same picture twice, not two shots.</summary>
    private static bool Same(FileItem a, FileItem b) =>
        a.Size == b.Size && a.PHash == b.PHash && a.DHash == b.DHash && a.Rgb == b.Rgb;

    /// <summary>
    /// Groups the photos that are at least <paramref name="similarityPct"/> alike, directly or
    /// through another photo of the group. The largest groups come first.
    /// </summary>
    public static List<DupGroup> Cluster(IReadOnlyList<FileItem> photos, int similarityPct, CancellationToken cancel)
    {
        var parent = Enumerable.Range(0, photos.Count).ToArray();
        int Root(int i) => parent[i] == i ? i : parent[i] = Root(parent[i]);

        for (int i = 0; i < photos.Count; i++)
        {
            cancel.ThrowIfCancellationRequested();
            for (int j = i + 1; j < photos.Count; j++)
                if (Score(photos[i], photos[j]) >= similarityPct)
                    parent[Root(j)] = Root(i);
        }

        var groups = new List<DupGroup>();
        int n = 0;
        foreach (var members in Enumerable.Range(0, photos.Count).GroupBy(Root)
                                          .Select(m => m.Select(i => photos[i])
                                                        .OrderBy(f => f.Path, StringComparer.OrdinalIgnoreCase)
                                                        .ToList())
                                          .Where(m => m.Count > 1)
                                          .OrderByDescending(m => m.Count)
                                          .ThenBy(m => m[0].Path, StringComparer.OrdinalIgnoreCase))
        {
            var g = new DupGroup { Id = ++n, Similar = true, AllIdentical = members.All(f => Same(f, members[0])) };
            foreach (var f in members)
            {
                var d = Finder.ToDup(g, f);
                // Each photo is described by the member it is most like.
                var others = members.Where(o => o != f).ToList();
                d.Match = others.Any(o => Same(f, o))
                    ? "identical copy"
                    : $"{others.Max(o => Score(f, o)):0}% alike";
                g.Files.Add(d);
            }
            groups.Add(g);
        }
        return groups;
    }
}
