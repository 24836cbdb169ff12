using System.IO;
using Mint.Client;
using Twins.Core;

namespace Twins.Ui;

/// <summary>The licence as the program last heard it, and the client that asks the server.</summary>
public static class Licensing
{
    public static readonly string Version = typeof(Licensing).Assembly.GetName().Version?.ToString(3) ?? "1.0.0";

    // The maker's own addresses are not known here; these are placeholders.
    public const string StoreUrl = "https://example.com/twins/buy";
    public const string ManageUrl = "https://example.com/twins/licence";

    public static readonly LicenceClient Client = new(Path.Combine(Paths.DataDir, "licence"), Version);

    public static LicenceStatus Status { get; private set; } = Client.LoadStatus();

    /// <summary>An update a check found, until it is installed or the next check.</summary>
    public static UpdateInfo? PendingUpdate { get; set; }

    /// <summary>Raised when a new status is published with Set.</summary>
    public static event Action? Changed;

    public static void Set(LicenceStatus status)
    {
        Status = status;
        Changed?.Invoke();
    }

    /// <summary>Reads the status again from this PC, without telling anyone.</summary>
    public static void Reload() => Status = Client.LoadStatus();

    public static string ShortLabel(LicenceStatus status) => status.State switch
    {
        LicenceState.Licensed => "Licensed",
        LicenceState.Trial => "Trial: " + Fmt.Count(Math.Max(1, (int)Math.Ceiling((status.TrialEnds - DateTimeOffset.UtcNow).TotalDays)), "day", "days") + " left",
        LicenceState.Expired => "The trial has ended",
        _ => "Not licensed",
    };
}
