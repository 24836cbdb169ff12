// Stand-in for the Recycler of the maker's library Mint, which cannot be had. It sends files to
// the Recycle Bin through the Shell's SHFileOperation, one call for the whole list, and then
// reports each path as recycled when it is gone from its place. Off Windows nothing is sent.

using System.Runtime.InteropServices;

namespace Mint;

public static class Recycler
{
    public sealed record Outcome(string Path, bool Recycled, string? Message);

    public static Task<List<Outcome>> SendAsync(IReadOnlyList<string> paths)
    {
        var done = new TaskCompletionSource<List<Outcome>>();
        // The Shell's file operations expect a single-threaded apartment.
        var thread = new Thread(() =>
        {
            try { done.SetResult(Send(paths)); }
            catch (Exception e) { done.SetException(e); }
        }) { IsBackground = true, Name = "Mint recycle" };
        if (OperatingSystem.IsWindows()) thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return done.Task;
    }

    private static List<Outcome> Send(IReadOnlyList<string> paths)
    {
        if (!OperatingSystem.IsWindows())
            return paths.Select(p => new Outcome(p, false, "The Recycle Bin is only on Windows.")).ToList();

        var op = new FileOp
        {
            Func = FO_DELETE,
            // The list is separated by nulls; the marshaller adds the second null that ends it.
            From = string.Join('\0', paths) + '\0',
            Flags = FOF_SILENT | FOF_NOCONFIRMATION | FOF_ALLOWUNDO | FOF_NOERRORUI | FOF_WANTNUKEWARNING,
        };
        int rc = SHFileOperationW(ref op);
        return paths.Select(p => File.Exists(p)
                ? new Outcome(p, false, op.Aborted != 0
                    ? "The move to the Recycle Bin was cancelled."
                    : $"Windows did not move it to the Recycle Bin (error {rc}).")
                : new Outcome(p, true, null))
            .ToList();
    }

    private const uint FO_DELETE = 3;
    private const ushort FOF_SILENT = 0x4, FOF_NOCONFIRMATION = 0x10, FOF_ALLOWUNDO = 0x40,
        FOF_NOERRORUI = 0x400, FOF_WANTNUKEWARNING = 0x4000;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct FileOp
    {
        public nint Window;
        public uint Func;
        public string From;
        public string? To;
        public ushort Flags;
        public int Aborted;
        public nint NameMappings;
        public string? ProgressTitle;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SHFileOperationW(ref FileOp op);
}
