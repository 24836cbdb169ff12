using System;

namespace Twins.Core;

/// <summary>What to do with the losers of a group.</summary>
public enum CleanAction
{
    /// <summary>Recycle Bin. Still recoverable, which is the default.</summary>
    Recycle,

    Move,

    /// <summary>One shared copy, every path intact.</summary>
    HardLink,
}

/// <summary>
/// <see cref="Kind" /> is the category of a file; <see cref="Rule" /> is
/// one parameter of how we choose which copy to keep.
/// </summary>
public enum Kind : byte
{
    Other,
    Photo,
    Video,
    Music,
    Document,
    Archive,
}

/// <summary>How the file that survives is chosen.</summary>
[Flags]
public enum Rule
{
    None = 0,
    PreferredFolder = 0b00_0001,
    OriginalName = 0b00_0010,
    Newest = 0b00_0100,
    Oldest = 0b00_1000,
    ShortestPath = 0b01_0000,
}
