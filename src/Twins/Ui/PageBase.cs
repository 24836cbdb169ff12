using System.Windows.Controls;

namespace Twins.Ui;

/// <summary>
/// One page of the main window. A page is redrawn (Refresh) when it is shown after its data
/// changed, or at once when it is already the one shown.
/// </summary>
public abstract class PageBase : UserControl
{
    private bool _stale = true;

    public abstract string Title { get; }

    /// <summary>True for a page that takes the whole height and scrolls its own parts.</summary>
    public virtual bool Fills => false;

    /// <summary>Set by the main window while this is the page shown.</summary>
    internal bool Showing { get; set; }

    /// <summary>
    /// Redraws what depends on the scan or the stored data. A page drawn once, in its
    /// constructor, has nothing to redraw.
    /// </summary>
    public virtual void Refresh() { }

    /// <summary>Called each time the page comes up, after any pending Refresh.</summary>
    public virtual void Shown() { }

    /// <summary>The page's data changed: redraw it now if shown, otherwise when it is next shown.</summary>
    public void Invalidate()
    {
        _stale = true;
        if (Showing) Update();
    }

    internal void Update()
    {
        if (!_stale) return;
        _stale = false;
        Refresh();
    }
}
