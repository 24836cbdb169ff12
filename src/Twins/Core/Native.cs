using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Twins.Core;

/// <summary>The Windows calls the engine makes through kernel32.</summary>
public static unsafe partial class Native
{
    private const uint OpenExisting = 3;
    private const uint ShareAll = 7;                     // read, write and delete
    private const uint BackupSemantics = 0x02000000;     // lets a folder open too
    private const uint QueryStorageProperty = 0x2D1400;  // IOCTL_STORAGE_QUERY_PROPERTY
    private const int SeekPenaltyProperty = 7;           // StorageDeviceSeekPenaltyProperty

    [StructLayout(LayoutKind.Sequential)]
    private struct HandleInfo
    {
        public uint Attributes, CreatedLow, CreatedHigh, AccessedLow, AccessedHigh,
            WrittenLow, WrittenHigh, VolumeSerial, SizeHigh, SizeLow, Links, IndexHigh, IndexLow;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct PropertyQuery
    {
        public int PropertyId, QueryType, Additional;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct SeekPenaltyAnswer
    {
        public uint Version, Size;
        public byte IncursSeekPenalty;
    }

    [LibraryImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true,
                   StringMarshalling = StringMarshalling.Utf16)]
    private static partial SafeFileHandle CreateFile(string name, uint access, uint share, nint security,
                                                     uint disposition, uint flags, nint template);

    [LibraryImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool GetFileInformationByHandle(SafeFileHandle file, out HandleInfo info);

    [LibraryImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool DeviceIoControl(SafeFileHandle device, uint code, ref PropertyQuery query,
                                                int querySize, out SeekPenaltyAnswer answer, int answerSize,
                                                out int returned, nint overlapped);

    [LibraryImport("kernel32.dll", EntryPoint = "GetVolumeInformationW", SetLastError = true,
                   StringMarshalling = StringMarshalling.Utf16)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool GetVolumeInformation(string root, char* name, int nameSize, out uint serial,
                                                     out uint maxComponent, out uint flags,
                                                     char* fileSystem, int fileSystemSize);

    [LibraryImport("kernel32.dll", SetLastError = true, StringMarshalling = StringMarshalling.Utf16)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static partial bool CreateHardLinkW(string link, string existing, nint security);

    /// <summary>The \\?\ form, which lets a path run past 260 characters.</summary>
    public static string Long(string path) =>
        path.StartsWith(@"\\?\") ? path
        : path.StartsWith(@"\\") ? @"\\?\UNC\" + path[2..]
        : @"\\?\" + path;

    /// <summary>The volume serial and file number, or null when Windows will not open the file.</summary>
    public static FileId? Identity(string path)
    {
        // No access is asked for, so a file another program holds open can still be told apart.
        using var h = CreateFile(Long(path), 0, ShareAll, 0, OpenExisting, BackupSemantics, 0);
        if (h.IsInvalid || !GetFileInformationByHandle(h, out var info)) return null;
        return new FileId(info.VolumeSerial, (ulong)info.IndexHigh << 32 | info.IndexLow);
    }

    /// <summary>Does the drive under this root pay for seeks (a spinning disk)? False when it cannot be asked.</summary>
    public static bool SeekPenalty(string root)
    {
        using var h = CreateFile(@"\\.\" + root.TrimEnd('\\'), 0, ShareAll, 0, OpenExisting, 0, 0);
        if (h.IsInvalid) return false;
        var query = new PropertyQuery { PropertyId = SeekPenaltyProperty };
        return DeviceIoControl(h, QueryStorageProperty, ref query, sizeof(PropertyQuery), out var answer,
                               sizeof(SeekPenaltyAnswer), out _, 0)
               && answer.IncursSeekPenalty != 0;
    }

    /// <summary>The name of the file system the path lies on, such as "NTFS"; empty when unknown.</summary>
    public static string FileSystem(string path)
    {
        var root = Path.GetPathRoot(path) ?? "";
        if (!root.EndsWith('\\')) root += '\\';
        char* name = stackalloc char[261];
        return GetVolumeInformation(root, null, 0, out _, out _, out _, name, 261)
            ? new string(name) : "";
    }
}
