/*
 * Holds file counts, shared counts and groups for two folders, A and B.
 */
namespace Twins.Core;

public sealed class FolderPair
{
    public int FilesA;
    public int FilesB;
    public int SharedA;
    public int SharedB;
    public long SharedBytes;

    /// <summary>
    /// Pools both folders, so 2+3 shared of 4+6 files gives 50; with no files it gives 0 instead of
    /// dividing by zero.
    /// </summary>
    public double Percent =>
        FilesA + FilesB != 0 ? (SharedA + SharedB) * 100d / (FilesA + FilesB) : 0d;

    public string A = "";
    public string B = "";
    public List<DupGroup> Groups = new();
}
