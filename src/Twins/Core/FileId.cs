namespace Twins.Core
{
    /// <summary>A file's id, the volume serial followed by the file number.</summary>
    public readonly record struct FileId(uint Volume, ulong Index)
    {
        /// <summary>
        /// An index of 0 means the file number was not given.
        /// </summary>
        public bool Known => Index != 0;
    }
}
