using Twins.Core;

namespace Twins.Ui;

/// <summary>What the pages share: the store, the scan and its progress, and whether work is running.</summary>
public static class Session
{
    private static CancellationTokenSource? _cancel;

    public static readonly Db Data = new();
    public static readonly Pause Pause = new();
    public static ScanResult? Scan { get; private set; }
    public static ScanProgress? Progress { get; private set; }
    public static bool Scanning { get; private set; }
    /// <summary>Set while a clean-up, an undo or a regroup runs, so nothing marks or moves files under it.</summary>
    public static bool Busy { get; set; }
    /// <summary>What the last scan or clean-up had to say; empty when nothing.</summary>
    public static string Message { get; private set; } = "";
    public static bool MessageIsProblem { get; private set; }

    /// <summary>Raised on the window's thread when a scan starts or ends, or the results change.</summary>
    public static event Action? StateChanged;

    /// <summary>Scans on a worker thread, using and filling the hash cache; the old result is dropped.</summary>
    public static async Task Start(ScanOptions options)
    {
        if (Scanning || Busy) return;
        using var cancel = _cancel = new CancellationTokenSource();
        var progress = Progress = new ScanProgress();
        Pause.Set(false);
        Scanning = true;
        Scan = null;
        Say("", false);
        try
        {
            Scan = await Task.Run(() => Finder.Run(options, Data, progress, Pause, cancel.Token));
            Message = string.Join("\n", Scan.Notes);
        }
        catch (OperationCanceledException)
        {
            Message = "The scan was cancelled before it finished. What it had read is remembered, so the next scan goes faster.";
        }
        catch (Exception e)
        {
            Log.Write("Scan: " + e);
            Message = e.Message;
            MessageIsProblem = true;
        }
        finally
        {
            _cancel = null;
            Pause.Set(false);
            Scanning = false;
            NotifyChanged();
        }
    }

    public static void Cancel() => _cancel?.Cancel();

    /// <summary>Groups the last scan's photos again at another likeness.</summary>
    public static async Task Regroup(int pct)
    {
        if (Scan is not { } scan || Scanning || Busy) return;
        Busy = true;
        try
        {
            scan.SimilarGroups = await Task.Run(() => Similar.Cluster(scan.Photos, pct, CancellationToken.None));
            scan.Options.SimilarityPct = pct;
        }
        finally
        {
            Busy = false;
            NotifyChanged();
        }
    }

    /// <summary>Tells every page that the results or the stored data changed.</summary>
    public static void NotifyChanged() => StateChanged?.Invoke();

    public static void Say(string text, bool problem)
    {
        Message = text;
        MessageIsProblem = problem;
        NotifyChanged();
    }

    /// <summary>False, with the Licence page shown, once the licence says the program may not run.</summary>
    public static bool Allowed()
    {
        Licensing.Reload();
        if (Licensing.Status.CanRun) return true;
        Licensing.Set(Licensing.Status);
        Kit.Navigate?.Invoke("Licence");
        return false;
    }
}
