// Stand-in for the licence and update client of the maker's library Mint, which cannot be had.
// Its licence server always refuses: no key activates and no licence file is taken as genuine.
// It finds no update. The trial runs from the first start on this PC and ends as it would.
namespace Mint.Client;

public enum LicenceState { Trial, Expired, Licensed }

public enum CheckOutcome { Confirmed, ServerUnreachable, Revoked, NotLicensed }

public sealed class LicenceInfo
{
    public DateTimeOffset UpdatesUntil { get; init; }
    /// <summary>Null when the licence never needs the server.</summary>
    public DateTimeOffset? OfflineUntil { get; init; }
}

public sealed class LicenceStatus
{
    public LicenceState State { get; init; }
    public string Message { get; init; } = "";
    public LicenceInfo? Licence { get; init; }
    public DateTimeOffset TrialEnds { get; init; }
    /// <summary>A licence file was found on this PC but was not genuine, so it was ignored.</summary>
    public bool LicenceFileRejected { get; init; }
    public bool CanRun => State != LicenceState.Expired;
}

public sealed record ActivationResult(bool Success, string Message, LicenceStatus Status);

public sealed record CheckResult(CheckOutcome Outcome, LicenceStatus Status);

public sealed record UpdateInfo(string Version, long Size, string Notes);

/// <summary>Update is null when there is nothing newer to install.</summary>
public sealed record UpdateCheck(UpdateInfo? Update, bool Entitled, string LatestVersion, string RenewUrl);

public sealed class UpdateVerificationException(string message) : Exception(message);

public sealed class MintUnreachableException(string message) : Exception(message);

public sealed class LicenceClient
{
    public const int TrialDays = 14;

    private readonly string _folder;
    private readonly string _version;

    /// <summary>The client keeps its trial start and licence file in its own folder.</summary>
    public LicenceClient(string folder, string version)
    {
        _folder = folder;
        _version = version;
    }

    private string TrialFile => Path.Combine(_folder, "trial");
    private string LicenceFile => Path.Combine(_folder, "licence");

    /// <summary>
    /// The trial starts the first time the status is asked for and is kept from then on. A
    /// licence file is never taken as genuine here, since there is no server to have signed it.
    /// </summary>
    public LicenceStatus LoadStatus()
    {
        var now = DateTimeOffset.UtcNow;
        Directory.CreateDirectory(_folder);
        if (!File.Exists(TrialFile)) File.WriteAllText(TrialFile, now.ToUnixTimeSeconds().ToString());
        // A trial file that cannot be read, or whose start is later than now, counts as a trial long over.
        if (!long.TryParse(File.ReadAllText(TrialFile), out var started) || started < 0 || started > now.ToUnixTimeSeconds()) started = 0;
        var ends = DateTimeOffset.FromUnixTimeSeconds(started).AddDays(TrialDays);
        var over = now >= ends;
        return new LicenceStatus
        {
            State = over ? LicenceState.Expired : LicenceState.Trial,
            Message = over ? $"The trial ended on {ends.LocalDateTime:d MMM yyyy}." : $"The trial ends on {ends.LocalDateTime:d MMM yyyy}.",
            TrialEnds = ends,
            LicenceFileRejected = File.Exists(LicenceFile),
        };
    }

    public Task<ActivationResult> ActivateAsync(string key, CancellationToken cancel)
    {
        cancel.ThrowIfCancellationRequested();
        return Task.FromResult(new ActivationResult(false, "The licence server did not accept this key.", LoadStatus()));
    }

    public Task<CheckResult> RefreshAsync(bool force, CancellationToken cancel)
    {
        cancel.ThrowIfCancellationRequested();
        return Task.FromResult(new CheckResult(CheckOutcome.NotLicensed, LoadStatus()));
    }

    /// <summary>False: the server refuses, so nothing is released.</summary>
    public Task<bool> DeactivateAsync(CancellationToken cancel)
    {
        cancel.ThrowIfCancellationRequested();
        return Task.FromResult(false);
    }

    /// <summary>There is never anything newer than the version running.</summary>
    public Task<UpdateCheck> CheckForUpdateAsync(CancellationToken cancel)
    {
        cancel.ThrowIfCancellationRequested();
        return Task.FromResult(new UpdateCheck(null, true, _version, ""));
    }

    public Task<string> DownloadUpdateAsync(UpdateInfo update, IProgress<double> progress, CancellationToken cancel) =>
        Task.FromException<string>(new MintUnreachableException($"Version {update.Version} cannot be downloaded: there is no update server."));

    /// <summary>Starts the installer; a file Windows cannot start throws a Win32Exception.</summary>
    public void LaunchInstaller(string path, UpdateInfo update, string arguments, bool wait)
    {
        if (!File.Exists(path)) throw new UpdateVerificationException($"The installer for version {update.Version} is missing.");
        using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path, arguments) { UseShellExecute = true });
        if (wait) process?.WaitForExit();
    }
}
