// Knowing what not to touch. A folder picked by mistake is not data. It is
// Windows, or a program, and clearing it because two files inside it happen
// to be equal would be the one way this app becomes dangerous.
//
// So these refuse. Not "ask you to be careful" — refuse. The known locations
// come from GetFolderPath and the environment, never from UI strings, and no
// comparison here touches the disk.

using System;
using System.Collections.Generic;
using System.IO;

namespace Twins.Core;

public static class Skip
{
    /// <summary>
    /// Exact locations that must never be offered. Built from real shell/env
    /// API, not UI strings.
    /// </summary>
    private static readonly HashSet<string> Known = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Folder names that, directly under a drive root, mean Windows or its
    /// housekeeping whatever the disk is called.
    /// </summary>
    private static readonly HashSet<string> RootNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Windows", "Program Files", "Program Files (x86)", "ProgramData",
        "$Recycle.Bin", "RECYCLER", "RECYCLED", "System Volume Information",
        "Recovery", "$WinREAgent", "$Extend", "Config.Msi",
        "Boot", "EFI", "Documents and Settings", "MSOCache",
        "PerfLogs", "$SysReset", "$Windows.~BT", "$Windows.~WS",
        "$GetCurrent", "Windows.old", "OneDriveTemp", "WindowsApps",
        "WpSystem", "found.000",
    };

    static Skip()
    {
        static string Folder(Environment.SpecialFolder f) =>
            Environment.GetFolderPath(f, Environment.SpecialFolderOption.DoNotVerify);

        foreach (Environment.SpecialFolder f in new[]
        {
            Environment.SpecialFolder.Windows, Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.CommonApplicationData,
            Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.ApplicationData,
        })
        {
            Add(Folder(f));
        }

        Add(Environment.GetEnvironmentVariable("ProgramW6432"));
        var profile = Folder(Environment.SpecialFolder.UserProfile);
        if (profile.Length > 0)
        {
            Add(Path.Combine(profile, "AppData"));
        }

        // Where the program itself lives is plainly not a thing to clear.
        Add(AppContext.BaseDirectory);
    }

    private static bool IsDriveRoot(string path) =>
        path.Length <= 3 && path.Length >= 2 && path[1] == ':';
    /// <summary>C:\Users\&lt;name&gt;, and nothing deeper.</summary>
    private static bool IsProfile(string path) =>
        path.Length > 9 && path.AsSpan(1, 8).Equals(@":\Users\", StringComparison.OrdinalIgnoreCase)
        && path.IndexOf('\\', 9) < 0;

    /// <summary>
    /// Is <paramref name="full" /> — a folder under <paramref name="parent" />
    /// called <paramref name="name" /> — something that must not be touched?
    /// Takes the three strings already in hand so the hot loop never has to
    /// build a path just to ask.
    /// </summary>
    public static bool IsSystemFolder(string parent, string name, string full)
    {
        if (Known.Contains(full))
        {
            return true;
        }

        // Windows' own folders at the top of any drive.
        if (IsDriveRoot(parent) && RootNames.Contains(name))
        {
            return true;
        }

        // A profile's AppData, whichever profile it is.
        return name.Equals("AppData", StringComparison.OrdinalIgnoreCase) && IsProfile(parent);
    }

    /// <summary>
    /// The system folder <paramref name="path" /> lies inside, for a message
    /// that can say why — or null.
    /// </summary>
    public static string? SystemLocation(string path)
    {
        string full;
        try
        {
            full = Path.GetFullPath(path).TrimEnd('\\');
        }
        catch
        {
            return path;
        }

        for (string? current = full; current is not null; current = Path.GetDirectoryName(current))
        {
            if (IsDriveRoot(current))
            {
                break;
            }

            var parent = Path.GetDirectoryName(current);
            if (parent is null)
            {
                break;
            }
            var name = Path.GetFileName(current);
            if (IsSystemFolder(parent.TrimEnd('\\'), name, current))
            {
                return current;
            }
        }
        return null;
    }

    internal static void Add(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }

        try
        {
            Known.Add(Path.GetFullPath(path).TrimEnd('\\'));
        }
        catch
        {
            // A bad env value must not be able to weaken every other check.
        }
    }
}
