/*
 * Sorts file names into a Kind by their last extension, using a case-insensitive table that the
 * static constructor fills once. It also checks names against a fixed list of image extensions,
 * and defines the settings a scan is run with. MinSize defaults to 1,048,576 bytes (1 MiB) and
 * SimilarityPct to 90.
 */
using System.IO;

namespace Twins.Core
{
    public static class Kinds
    {
        /// <summary>
        /// The order matches the Kind enum, Other through Archive, so a Kind cast to int indexes
        /// its label.
        /// </summary>
        public static readonly string[] Names = { "Other", "Photos", "Video", "Music",
                                                  "Documents", "Archives" };

        static readonly Dictionary<string, Kind> ByExtension = new(StringComparer.OrdinalIgnoreCase);

        static Kinds()
        {
            void Add(Kind kind, string list)
            {
                // Each extension is stored with its leading dot to match name[i..] in Of. An
                // extension listed twice keeps the kind of the later Add.
                foreach (string e in list.Split(' '))
                    ByExtension["." + e] = kind;
            }

            Add(Kind.Photo, "jpg jpeg jpe jfif png gif bmp tif tiff webp heic heif avif "
                          + "raw cr2 cr3 nef arw dng orf rw2 raf srw psd ico");
            Add(Kind.Video, "mp4 m4v mov avi mkv wmv flv webm mpg mpeg m2ts mts ts 3gp vob ogv");
            Add(Kind.Music, "mp3 flac wav m4a aac ogg oga wma opus aiff aif alac mid midi amr");
            Add(Kind.Document,
                            "pdf doc docx docm xls xlsx xlsm xlsb ppt pptx pps ppsx odt ods odp rtf txt "
                          + "md csv tsv epub mobi azw3 djvu xps one pages numbers key json xml html htm log");
            Add(Kind.Archive, "zip rar 7z tar gz tgz bz2 xz zst cab iso img dmg jar apk");
        }

        /// <summary>
        /// The dot must be past the first character. So "notes" and ".gitignore" give Other, while
        /// "a.tar.GZ" looks up ".GZ" and gives Archive.
        /// </summary>
        public static Kind Of(string name) =>
            name.LastIndexOf('.') is > 0 and var i && ByExtension.TryGetValue(name[i..], out var k)
                ? k : Kind.Other;

        /// <summary>
        /// This set is separate from the Photo table: raw camera formats, psd, ico and avif count
        /// as photos but are not in it.
        /// </summary>
        public static bool Decodable(string name) =>
            Path.GetExtension(name).ToLowerInvariant() is ".jpg" or ".jpe" or ".png" or ".bmp"
                or ".gif" or ".tif" or ".jpeg" or ".jfif" or ".tiff" or ".webp" or ".heic" or ".heif";
    }

    public sealed class ScanOptions
    {
        public List<string> Roots { get; set; } = new();
        public List<string> Exclude { get; set; } = new();
        public long MinSize { get; set; } = 1_048_576;
        public bool Similar { get; set; }
        public int SimilarityPct { get; set; } = 90;
        public Kind? Type { get; set; }
    }
}
