using System.Windows;

namespace Twins.Ui;

/// <summary>
/// The start: applies the saved theme, or the one named on the command line for this run
/// (--theme=light, --theme=dark or --theme=system), and opens the main window.
/// </summary>
public sealed class App : Application
{
    /// <summary>True when the command line named a theme for this run.</summary>
    public static bool ThemeForced { get; private set; }

    [STAThread]
    public static void Main(string[] args)
    {
        var app = new App { ShutdownMode = ShutdownMode.OnMainWindowClose };
        var named = args.Where(a => a.StartsWith("--theme=", StringComparison.OrdinalIgnoreCase))
                        .Select(a => a["--theme=".Length..].ToLowerInvariant()).LastOrDefault();
        ThemeForced = named is not null;
        Kit.ApplyTheme(named ?? Session.Data.LoadSettings().Theme);
        app.Exit += (_, _) => Session.Data.Dispose();
        app.Run(new MainWindow());
    }

    /// <summary>Closes the program so the installer just started can replace its files.</summary>
    public static void QuitForUpdate()
    {
        Session.Cancel();
        Current.Shutdown();
    }
}
