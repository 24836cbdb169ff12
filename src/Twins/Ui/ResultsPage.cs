/*
 * Builds one results page that lists either exact duplicate groups or similar-photo groups,
 * depending on the flag passed to the constructor. Rebuild filters the current scan's groups into
 * _shown and flattens them into a single list of group headers, each followed by its files; a
 * template selector draws that list with XAML templates parsed once. Ticks, the Space key and the
 * context menu go through DupFile.TrySelect, and every DupFile.Changed event queues one recount of
 * the stat cards. CleanUp gathers the marked files from every group and asks for confirmation. It
 * then runs the cleaner on a worker thread with Session.Busy set and reports the result.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Twins.Core;

namespace Twins.Ui;

/// <summary>The groups found, with their copies: keep one, remove the rest.</summary>
public sealed class ResultsPage : PageBase
{
    /// <summary>
    /// A folder filter another page leaves for this one. Read and cleared when the page is shown.
    /// </summary>
    public static string FolderFilter = "";
    /// <summary>
    /// Fixed at construction. It chooses which group list All reads, the title, the stat labels,
    /// the filters and tools shown, and whether hard links are offered.
    /// </summary>
    private readonly bool _similar;

    public override string Title => _similar ? "Similar photos" : "Duplicates";
    public override bool Fills => true;

    /// <summary>One group, told apart from the files in it.</summary>
    private static readonly DataTemplate GroupRow = Parse(
        """
        <Border Background="{DynamicResource Panel2}" CornerRadius="7" Padding="12,7" Margin="0,10,6,2">
            <DockPanel>
                <TextBlock DockPanel.Dock="Right" Text="{Binding WastedText}" Foreground="{DynamicResource Accent}" FontWeight="SemiBold" FontSize="12.5" VerticalAlignment="Center"/>
                <Border DockPanel.Dock="Right" Background="{DynamicResource Watch}" CornerRadius="4" Padding="7,2" Margin="0,0,10,0" VerticalAlignment="Center">
                    <Border.Style>
                        <Style TargetType="Border">
                            <Style.Triggers>
                                <DataTrigger Binding="{Binding Badge}" Value=""><Setter Property="Visibility" Value="Collapsed"/></DataTrigger>
                            </Style.Triggers>
                        </Style>
                    </Border.Style>
                    <TextBlock Text="{Binding Badge}" Foreground="#1A1A1A" FontSize="10.5" FontWeight="Bold"/>
                </Border>
                <TextBlock Text="{Binding Title}" Foreground="{DynamicResource Fg}" FontWeight="SemiBold" FontSize="12.5" VerticalAlignment="Center"/>
            </DockPanel>
        </Border>
        """);

    /// <summary>One file and what would happen to it: keep, or mark to remove.</summary>
    private static readonly DataTemplate FileRow = Parse(
        $$"""
        <Grid Height="46" Margin="0,0,6,0" Background="Transparent" ToolTip="{Binding Tip}">
            {{Columns}}
            <CheckBox IsChecked="{Binding Selected, Mode=OneWay}" VerticalAlignment="Center" Margin="13,0,0,0"/>
            <StackPanel Grid.Column="1" VerticalAlignment="Center" Margin="0,0,10,0">
                <TextBlock Text="{Binding Name}" Foreground="{DynamicResource Fg}" FontSize="13" TextTrimming="CharacterEllipsis"/>
                <TextBlock Text="{Binding Detail}" Foreground="{DynamicResource Dim}" FontSize="11.5" TextTrimming="CharacterEllipsis"/>
            </StackPanel>
            <TextBlock Grid.Column="2" Text="{Binding SizeText}" Foreground="{DynamicResource Dim}" FontSize="12.5" VerticalAlignment="Center" HorizontalAlignment="Right" Margin="0,0,14,0"/>
            <TextBlock Grid.Column="3" Text="{Binding CreatedText}" Foreground="{DynamicResource Dim}" FontSize="12.5" VerticalAlignment="Center"/>
            <TextBlock Grid.Column="4" Text="{Binding ModifiedText}" Foreground="{DynamicResource Dim}" FontSize="12.5" VerticalAlignment="Center"/>
            <TextBlock Grid.Column="5" Text="{Binding StateText}" FontSize="12.5" FontWeight="SemiBold" VerticalAlignment="Center">
                <TextBlock.Style>
                    <Style TargetType="TextBlock">
                        <Setter Property="Foreground" Value="{DynamicResource Good}"/>
                        <Style.Triggers>
                            <DataTrigger Binding="{Binding Selected}" Value="True"><Setter Property="Foreground" Value="{DynamicResource Bad}"/></DataTrigger>
                        </Style.Triggers>
                    </Style>
                </TextBlock.Style>
            </TextBlock>
        </Grid>
        """);

    /// <summary>
    /// The fixed columns, shared by the file rows and the heading so they line up.
    /// </summary>
    private const string Columns =
        """
        <Grid.ColumnDefinitions>
            <ColumnDefinition Width="44"/><ColumnDefinition Width="*"/><ColumnDefinition Width="86"/>
            <ColumnDefinition Width="98"/><ColumnDefinition Width="98"/><ColumnDefinition Width="70"/>
        </Grid.ColumnDefinitions>
        """;

    /// <summary>A fixed heading over the file rows.</summary>
    private static readonly DataTemplate HeaderRow = Parse(
        $$"""
        <Grid Margin="0,0,24,4">
            {{Columns}}
            <TextBlock Grid.Column="1" Text="FILE" Foreground="{DynamicResource Dim}" FontSize="11" FontWeight="SemiBold"/>
            <TextBlock Grid.Column="2" Text="SIZE" Foreground="{DynamicResource Dim}" FontSize="11" FontWeight="SemiBold" HorizontalAlignment="Right" Margin="0,0,14,0"/>
            <TextBlock Grid.Column="3" Text="CREATED" Foreground="{DynamicResource Dim}" FontSize="11" FontWeight="SemiBold"/>
            <TextBlock Grid.Column="4" Text="MODIFIED" Foreground="{DynamicResource Dim}" FontSize="11" FontWeight="SemiBold"/>
            <TextBlock Grid.Column="5" Text="" />
        </Grid>
        """);

    /// <summary>
    /// Wraps a template body in a DataTemplate root whose default namespace is the WPF presentation
    /// one, so the bodies can use unprefixed elements. Columns is a const, so it is inlined into
    /// FileRow and HeaderRow even though it is declared after FileRow.
    /// </summary>
    private static DataTemplate Parse(string body) => (DataTemplate)XamlReader.Parse(
        $"""
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">{body}</DataTemplate>
        """);

    /// <summary>
    /// Named optional sides let call sites give only the sides they use. For example, Gap(0, 12, 0,
    /// 8) leaves 12 above and 8 below.
    /// </summary>
    private static Thickness Gap(double left = 0, double top = 0, double right = 0, double bottom = 0) => new(left, top, right, bottom);

    /// <summary>Group headings and file rows each get their own template.</summary>
    private sealed class RowSelector : DataTemplateSelector
    {
        /// <summary>
        /// The list mixes DupGroup and DupFile objects. Anything that is not a DupGroup gets the
        /// file row.
        /// </summary>
        public override DataTemplate? SelectTemplate(object item, DependencyObject container) =>
            item is DupGroup ? GroupRow : FileRow;
    }

    /// <summary>
    /// Its ItemsSource is replaced with a freshly flattened list on each Rebuild.
    /// </summary>
    private readonly ListBox _list = new() { ItemTemplateSelector = new RowSelector() };
    /// <summary>
    /// Shows the selected DupFile; Show(null) clears it.
    /// </summary>
    private readonly Preview _preview = new();
    private readonly Stat _groups;
    private readonly Stat _copies;
    private readonly Stat _space;
    private readonly Stat _marked = new("Marked for removal", 22, true);
    /// <summary>
    /// The page's message line, written through Say and also handed to the CSV export to report on.
    /// </summary>
    private readonly TextBlock _note = Kit.T("", 12.5, Kit.Dim, false, true);
    private readonly TextBlock _explain = Kit.T("", 12, Kit.Dim, false, true);
    /// <summary>
    /// Shows the slider's value as a percentage and is updated on every tick.
    /// </summary>
    private readonly TextBlock _alike = Kit.T("", 12.5, Kit.Dim);
    private readonly TextBox _name = Kit.Input(170, "Show only groups with a file whose name contains this");
    private readonly TextBox _folder = Kit.Input(210, "Show only groups with a file in a folder whose path contains this");
    /// <summary>
    /// Parsed in Rebuild as megabytes of 1024 × 1024 bytes.
    /// </summary>
    private readonly TextBox _minMb = Kit.Input(54, "Show only files at least this many MB");
    private readonly Button _clean = new() { Content = "Clean up…" };
    /// <summary>
    /// Snaps to whole percents from 75 to 100. Its value is compared with the scan's SimilarityPct
    /// to decide whether to regroup.
    /// </summary>
    private readonly Slider _slider = new() { Minimum = 75, Maximum = 100, Width = 170, TickFrequency = 1, IsSnapToTickEnabled = true, VerticalAlignment = VerticalAlignment.Center };
    private readonly Grid _body = new();
    /// <summary>
    /// Shares a grid cell with _body and holds the no-scan message while the body is collapsed.
    /// </summary>
    private readonly Border _nothing = new();

    /// <summary>
    /// -1 means all kinds and 0 means "Other". Any other value is an index into Kinds.Names,
    /// compared with (int)g.Kind.
    /// </summary>
    private int _type = -1;
    private CleanAction _action = CleanAction.Recycle;
    /// <summary>
    /// The groups that pass the filters. Select all, Clear marks, Export and Auto-select act only
    /// on these, while the counts and CleanUp use All.
    /// </summary>
    private List<DupGroup> _shown = [];
    /// <summary>
    /// True while a Count call is queued on the dispatcher and has not started yet.
    /// </summary>
    private bool _countPending;

    // Set while the page itself fills in a filter box or the slider, so neither
    // rebuilds the list nor regroups on the way.
    private bool _building;

    /// <summary>
    /// Builds the whole layout once. Only its data changes afterwards, through Refresh and Rebuild.
    /// </summary>
    public ResultsPage(bool similar)
    {
        _similar = similar;
        _groups = new Stat("Groups", 22, true);
        _copies = new Stat(similar ? "Photos in them" : "Extra copies", 22, true);
        _space = new Stat("Space reclaimable", 22, true);

        var stats = Kit.Card(Kit.Row(14, null, _groups, _copies, _space, _marked), 14);

        var filters = new WrapPanel { Margin = Gap(0, 12, 0, 8) };

        // Puts each labelled control group in an inline row with the given right gap and 6 below,
        // so rows that wrap in the WrapPanel keep apart.
        static void Add(Panel panel, double right, params UIElement[] parts)
        {
            var row = Kit.Inline(7, parts);
            row.Margin = Gap(0, 0, right, 6);
            panel.Children.Add(row);
        }

        if (similar)
        {
            // A starting value that matches _alike's text. Refresh replaces it with the scan's own
            // percentage.
            _slider.Value = 90;
            _alike.Text = "90% or more";
            Add(filters, 22, Kit.T("How alike", 12.5, Kit.Dim), _slider, _alike);
            // The slider regroups only when a drag ends, a key or the mouse is released, not on
            // every ValueChanged, so dragging does not start a regroup per tick. The mouse-up is
            // taken even when handled, since a click on the track ends in its repeat button.
            _slider.AddHandler(Thumb.DragCompletedEvent, (DragCompletedEventHandler)(async (_, _) => await Regroup()));
            _slider.KeyUp += async (_, _) => await Regroup();
            _slider.AddHandler(MouseLeftButtonUpEvent, (MouseButtonEventHandler)(async (_, _) => await Regroup()), true);
            // Only the label follows each tick; this handler ignores _building, so the label also
            // follows when Refresh sets the value.
            _slider.ValueChanged += (_, _) => _alike.Text = $"{(int)_slider.Value}% or more";
        }
        else
        {
            // Builds the pills as "All" (-1), then each named kind from index 1 up, then "Other"
            // (0) last. With three names this gives All, Names[1], Names[2], Other.
            var kinds = new List<(string, int)> { ("All", -1) };
            for (var i = 1; i < Kinds.Names.Length; i++) kinds.Add((Kinds.Names[i], i));
            kinds.Add(("Other", 0));
            // Picking a pill sets _type and rebuilds straight away.
            Add(filters, 400, Kit.Pills([.. kinds], -1, v => { _type = v; Rebuild(); }));
        }

        Add(filters, 16, Kit.T("Name", 12.5, Kit.Dim), _name);
        Add(filters, 16, Kit.T("Folder", 12.5, Kit.Dim), _folder);
        Add(filters, 0, Kit.T("At least", 12.5, Kit.Dim), _minMb, Kit.T("MB", 12.5, Kit.Dim));
        // Each keystroke rebuilds the list, except while _building is set by the page itself.
        foreach (var box in new[] { _name, _folder, _minMb })
            box.TextChanged += (_, _) => { if (!_building) Rebuild(); };

        // Given a placeholder object as Content for its template. The template has no bindings and
        // shares Columns with the file rows.
        var header = new ContentControl { Content = new object(), ContentTemplate = HeaderRow, Focusable = false };
        DockPanel.SetDock(header, Dock.Top);
        var listPanel = new DockPanel();
        listPanel.Children.Add(header);
        // Added last so it takes the space the DockPanel has left below the header.
        listPanel.Children.Add(_list);

        // The groups on the left, the picture being asked about on the right, like a file
        // manager's preview pane; the comparison is the point, so it gets a column of its
        // own rather than a bar under the list.
        var split = new Grid();
        // The list column takes the remaining width; the preview gets a fixed 330.
        split.ColumnDefinitions.Add(new ColumnDefinition());
        split.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(330) });
        split.Children.Add(listPanel);
        _preview.Margin = Gap(12, 0, 0, 0);
        Grid.SetColumn(_preview, 1);
        split.Children.Add(_preview);

        // One selected file's picture and details, bigger than it renders as a row.
        _list.SelectionChanged += (_, _) => _preview.Show(_list.SelectedItem as DupFile);

        // Read from the checkbox itself, then show what the file really is: a mark that
        // was refused must not stay ticked.
        _list.AddHandler(ButtonBase.ClickEvent, (RoutedEventHandler)((_, e) =>
        {
            // By the time the click bubbles up, the tick has already flipped, so IsChecked holds
            // what the user asked for. UpdateTarget then re-reads Selected through the OneWay
            // binding, so a refused mark shows unticked again.
            if (e.OriginalSource is CheckBox box && box.DataContext is DupFile file)
            {
                Mark(file, box.IsChecked == true);
                box.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateTarget();
            }
        }));

        // Space toggles the selected file's mark, the way a checkbox list usually does;
        // double-click opens it.
        _list.PreviewKeyDown += (_, e) =>
        {
            // Marking the key as handled keeps the list from also acting on Space.
            if (e.Key == Key.Space && _list.SelectedItem is DupFile file) { Mark(file, !file.Selected); e.Handled = true; }
        };
        _list.MouseDoubleClick += (_, e) =>
        {
            // Walks from the clicked element to its ListBoxItem. Group header rows fail the
            // DupFile test, and double-clicks on a checkbox are left for ticking.
            if (e.OriginalSource is DependencyObject d && ItemsControl.ContainerFromElement(_list, d) is ListBoxItem item &&
                item.DataContext is DupFile file && e.OriginalSource is not CheckBox)
                Kit.OpenPath(file.Path);
        };

        // Acting on a file, one at a time; the group buttons below act on all of them.
        _list.ContextMenu = new ContextMenu();
        _list.ContextMenuOpening += (_, e) =>
        {
            // Cancels the menu when nothing, or a group header, is selected.
            if (_list.SelectedItem is not DupFile file) { e.Handled = true; return; }
            var menu = _list.ContextMenu!;
            void Item(string text, Action run)
            {
                var entry = new MenuItem { Header = text };
                entry.Click += (_, _) => run();
                menu.Items.Add(entry);
            }
            // Rebuilt on each opening, so every entry captures the file selected at that moment.
            menu.Items.Clear();
            Item("Open", () => Kit.OpenPath(file.Path));
            Item("Show in Explorer", () => Kit.Reveal(file.Path));
            Item("Copy path", () => { try { Clipboard.SetText(file.Path); } catch { /* clipboard in use by another app */ } });
            menu.Items.Add(new Separator());
            Item("Keep this one, mark the others in its group", () =>
            {
                // Unmarks this file first, so it is already the copy that stays when the others in
                // its group are marked. Refused marks are ignored.
                file.TrySelect(false);
                foreach (var other in file.Group.Files)
                    if (!ReferenceEquals(other, file)) other.TrySelect(true);
            });
            Item("Unmark this group", () => file.Group.ClearSelection());
        };

        var tools = new StackPanel { Orientation = Orientation.Horizontal };
        // Each tool button runs only when Session.Allowed() is true and nothing is busy; otherwise
        // the click does nothing.
        void Tool(string text, Action run, string tip)
        {
            var button = Kit.Ghost(text);
            button.Margin = Gap(0, 0, 8, 0);
            button.ToolTip = tip;
            button.Click += (_, _) => { if (Session.Allowed() && !Session.Busy) run(); };
            tools.Children.Add(button);
        }
        // Auto-select and Select all exist only for exact duplicates, matching the warning that
        // similar photos are never marked automatically.
        if (!similar) Tool("Auto-select…", AutoPick, "Choose rules for which copy of each group to keep, and mark the rest");
        if (!similar) Tool("Select all", () =>
            {
                AutoSelect.SelectAll(_shown);
                Say("Every copy but one is marked in each group shown. One copy in each group always stays unmarked.", false);
            }, "Mark every copy that can be marked in the groups shown. One copy of each always stays.");
        Tool("Clear marks", () => { foreach (var g in _shown) g.ClearSelection(); Say("Nothing is marked.", false); }, "Unmark everything in the groups shown");
        // Exports only the groups currently shown, under a base file name that depends on the
        // page's mode.
        Tool("Export CSV…", () => Kit.RunExport(_note,
            similar ? "twins-similar-photos" : "twins-duplicates", "rows",
            file => Export.Groups(_shown, file)), "Save the groups shown as a spreadsheet file");
        _note.VerticalAlignment = VerticalAlignment.Center;
        _note.Margin = Gap(8, 0, 0, 0);
        var toolsBar = new DockPanel();
        DockPanel.SetDock(tools, Dock.Left);
        toolsBar.Children.Add(tools);
        toolsBar.Children.Add(_note);

        // Hard links are offered only for exact duplicates.
        var actions = new List<(string, int)> { ("Recycle Bin", (int)CleanAction.Recycle), ("Move to a folder", (int)CleanAction.Move) };
        if (!similar) actions.Add(("Replace with hard links", (int)CleanAction.HardLink));
        // Choosing a pill updates _action and the explanation beside it.
        var how = Kit.Pills(actions.ToArray(), (int)_action, v => { _action = (CleanAction)v; Explain(); });

        _clean.Click += async (_, _) => await CleanUp();
        _clean.Margin = Gap(8, 0, 0, 0);
        var howPanel = Kit.Inline(0, Kit.T("Marked files go to", 12.5, Kit.Dim), new Border { Width = 10 }, how);
        var actionsRow = new DockPanel { Margin = Gap(0, 10, 0, 0) };
        DockPanel.SetDock(_clean, Dock.Right);
        actionsRow.Children.Add(_clean);
        DockPanel.SetDock(howPanel, Dock.Left);
        actionsRow.Children.Add(howPanel);
        _explain.VerticalAlignment = VerticalAlignment.Center;
        _explain.Margin = Gap(6, 0, 10, 0);
        actionsRow.Children.Add(_explain);

        var changes = Kit.Card(Kit.Stack(0, toolsBar, actionsRow), 12);
        changes.Margin = Gap(0, 10, 0, 0);

        var panel = new StackPanel();
        panel.Children.Add(stats);
        if (similar)
        {
            var warning = Kit.T("These photos look alike but are not the same file: one may be a smaller, re-saved or edited version of another. Twins never marks any of them for you. Look at each group and tick only what you are sure you do not need.",
                12.5, Kit.Dim, false, true);
            warning.Margin = Gap(2, 10, 0, 0);
            panel.Children.Add(warning);
        }
        panel.Children.Add(filters);
        // Three rows: stats and filters sized to content, list and preview taking the rest, and
        // the actions card at the bottom.
        _body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        _body.RowDefinitions.Add(new RowDefinition());
        _body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        _body.Children.Add(panel);
        Grid.SetRow(split, 1);
        _body.Children.Add(split);
        Grid.SetRow(changes, 2);
        _body.Children.Add(changes);

        // _body and _nothing overlap in one cell. Refresh collapses the body and fills _nothing
        // when there is nothing to show.
        var stack = new Grid();
        stack.Children.Add(_body);
        stack.Children.Add(_nothing);
        Content = stack;

        // Any file's mark change anywhere queues a recount rather than counting at once.
        DupFile.Changed += _ => CountSoon();
        // Sets the text for the default Recycle action before any pill is clicked.
        Explain();
    }

    /// <summary>
    /// An empty list when there is no scan, so filtering and counting still work.
    /// </summary>
    private List<DupGroup> All => Session.Scan is { } s ? (_similar ? s.SimilarGroups : s.Groups) : [];

    /// <summary>
    /// Empty text also removes the tooltip. Mark later checks the Bad foreground to tell whether
    /// the current message is a problem.
    /// </summary>
    private void Say(string text, bool problem = false)
    {
        _note.Text = text;
        _note.ToolTip = text.Length == 0 ? null : text;
        _note.Foreground = problem ? Kit.Bad : Kit.Dim;
    }

    /// <summary>
    /// The default branch covers the hard-link action.
    /// </summary>
    private void Explain() => _explain.Text = _action switch
    {
        CleanAction.Recycle => "Files can be restored from the bin; the space is freed when the bin is emptied.",
        CleanAction.Move => "Files keep their folder structure under a folder you choose. Can be undone from History.",
        _ => "Every path still works and the space is freed, but the copies become one file: editing one edits all. Same NTFS drive only.",
    };

    /// <summary>
    /// Silently does nothing while not allowed or busy. On success it clears only a problem
    /// message, so an earlier informational note stays.
    /// </summary>
    private void Mark(DupFile file, bool marked)
    {
        if (!Session.Allowed() || Session.Busy) return;
        if (!file.TrySelect(marked))
        {
            Say("One copy in each group always stays. Unmark another copy in this group first if this is the one to remove.", true);
            return;
        }
        if (_note.Foreground == Kit.Bad) Say("");
    }

    /// <summary>
    /// Sets the folder box under _building so TextChanged does not rebuild, and empties the static
    /// field so the filter applies once. The similar page leaves the filter for the duplicates
    /// page.
    /// </summary>
    public override void Shown()
    {
        // A folder filter left by another page; only the duplicates list takes it.
        if (!_similar && FolderFilter.Length > 0)
        {
            _building = true;
            _folder.Text = FolderFilter;
            _building = false;
            FolderFilter = "";
            Invalidate();
        }
    }

    /// <summary>
    /// The page is off when there is no scan, or when this is the similar page and the last scan
    /// did not look for similar photos.
    /// </summary>
    public override void Refresh()
    {
        var scan = Session.Scan;
        var off = scan == null || (_similar && !scan.Options.Similar);
        // A null child when the body is shown; otherwise one of two messages, depending on whether
        // a scan exists at all.
        _nothing.Child = !off ? null : scan == null
            ? Kit.NoScan(_similar ? "Tick \"Also find similar photos\" on the Scan page and scan; the photos that look alike are listed here." : "Choose folders on the Scan page and scan them; the duplicates are listed here.")
            : Kit.NoScan("The last scan did not look for similar photos. Tick \"Also find similar photos\" on the Scan page and scan again.");
        _nothing.VerticalAlignment = VerticalAlignment.Top;
        _body.Visibility = off ? Visibility.Collapsed : Visibility.Visible;
        if (off) return;
        // Sets the slider to the scan's percentage under _building, so a later Regroup sees no
        // change until the user moves it.
        if (_similar) { _building = true; _slider.Value = scan!.Options.SimilarityPct; _building = false; }
        Rebuild();
    }

    private async Task Regroup()
    {
        // Skips the regroup while the page itself sets the slider, while another one runs (the
        // mouse-up that ends a drag comes after DragCompleted), and when the value already
        // matches the last scan, so a click or key press that leaves the slider where it was does
        // nothing.
        if (_building || Session.Busy || Session.Scan is not { } s || (int)_slider.Value == s.Options.SimilarityPct) return;
        // The message is cleared once Session.Regroup finishes.
        Say("Regrouping…", false);
        await Session.Regroup((int)_slider.Value);
        Say("");
    }

    private void Rebuild()
    {
        // The name and folder filters match case-insensitively anywhere in a file's name or folder
        // path.
        var name = _name.Text.Trim();
        var folder = _folder.Text.Trim();
        // Parsed in the current culture, and only positive values count. For example, 2.5 gives
        // 2.5 × 1048576 = 2621440 bytes; empty, zero, negative or unreadable input gives 0,
        // meaning no size filter.
        var min = double.TryParse(_minMb.Text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out var mb) && mb > 0
            ? (long)(mb * 1024 * 1024) : 0L;
        _shown = All.Where(g =>
        {
            // Groups with one file or none are never listed. Each text or size test keeps a group
            // when any one of its files passes, and then all of that group's files are listed.
            if (g.Files.Count <= 1) return false;
            if (_type >= 0 && (int)g.Kind != _type) return false;
            if (min != 0 && !g.Files.Any(f => f.Size >= min)) return false;
            if (name.Length > 0 && !g.Files.Any(f => f.Name.Contains(name, StringComparison.OrdinalIgnoreCase))) return false;
            if (folder.Length > 0 && !g.Files.Any(f => f.Folder.Contains(folder, StringComparison.OrdinalIgnoreCase))) return false;
            return true;
        }).ToList();

        // Flattened so every copy is its own selectable row under its group header,
        // instead of one row per group with a list box nested inside it.
        var items = new List<object>(_shown.Count * 3);
        // Each group is followed directly by its own files, which is the order the row templates
        // rely on.
        foreach (var g in _shown) { items.Add(g); items.AddRange(g.Files); }
        _list.ItemsSource = items;
        // The old selection no longer exists in the new list, so the preview is cleared.
        _preview.Show(null);
        Count();
    }

    // The counts walk every group and many files can change at once, so the recount is
    // queued once rather than run on every change.
    private void CountSoon()
    {
        // The first change queues Count; later changes return here until it runs. Count resets the
        // flag first, so changes made during or after it queue again.
        if (_countPending) return;
        _countPending = true;
        Dispatcher.BeginInvoke(new Action(Count));
    }

    private void Count()
    {
        _countPending = false;
        var all = All;
        // Blank when every group passes the filters. For example, 12 of 40 groups shows "12
        // shown".
        var shown = _shown.Count == all.Count ? "" : $"{_shown.Count:N0} shown";
        _groups.Set(all.Count.ToString("N0"), shown);
        if (_similar)
        {
            // Counts every photo, since none of them is a plain copy, and no reclaimable space is
            // claimed.
            _copies.Set(all.Sum(g => g.Files.Count).ToString("N0"));
            _space.Set("–", "Not counted: these are different files");
        }
        else
        {
            // One file per group is the one kept, so a group of 3 adds 2 extra copies.
            _copies.Set(all.Sum(g => g.Files.Count - 1).ToString("N0"));
            _space.Set(Fmt.Size(all.Sum(g => g.Wasted)), "", Kit.Accent);
        }
        // Marks are summed over all groups, including those hidden by the filters.
        var marked = all.Sum(g => g.SelectedCount);
        _marked.Set(marked == 0 ? "None" : Fmt.Count(marked, "file", "files"),
            marked == 0 ? "" : Fmt.Size(all.Sum(g => g.SelectedBytes)), marked == 0 ? Kit.Dim : Kit.Bad);
    }

    /// <summary>
    /// Fills the dialog with the saved rules and preferred folder, and saves the choices back
    /// before applying them. It clears every mark in the shown groups first, so only the new rules
    /// decide.
    /// </summary>
    private void AutoPick()
    {
        var settings = Session.Data.LoadSettings();
        var dialog = RulesDialog.Build(Window.GetWindow(this), (Rule)settings.Rules, settings.PreferredFolder, _shown.Count);
        if (dialog.ShowDialog() != true) return;
        settings.Rules = (int)dialog.Rules;
        settings.PreferredFolder = dialog.PreferredFolder;
        Session.Data.SaveSettings(settings);
        foreach (var g in _shown) g.ClearSelection();
        var marked = AutoSelect.Apply(_shown, dialog.Rules, dialog.PreferredFolder);
        // Apply returns how many groups it marked. Fewer than shown means some groups were left
        // for the user.
        Say(marked == _shown.Count
            ? "The extra copies in " + Fmt.Count(marked, "group", "groups") + " are marked. Nothing is removed until you press Clean up and confirm."
            : $"The extra copies in {marked:N0} of {_shown.Count:N0} groups are marked. The rest have no copy in the preferred folder, so they were left for you to decide.", false);
    }

    private async Task CleanUp()
    {
        // Acts on every marked group in All, not only the shown ones, so marks in groups hidden by
        // a filter are cleaned up too.
        if (!Session.Allowed() || Session.Busy || Session.Scanning || Session.Scan is not { } scan) return;

        var groups = All.Where(g => g.SelectedCount > 0).ToList();
        var settings = Session.Data.LoadSettings();
        var summary = Cleaner.Summarise(groups, _action);
        var owner = Window.GetWindow(this);
        if (summary.Files == 0)
        {
            // With files marked but none counted, a nonzero CannotLink means the hard-link action
            // rejected them all.
            Say(summary.CannotLink > 0
                    ? "None of the marked files can be replaced by a hard link: each is on a different drive from the copy being kept, or the drive is not NTFS."
                    : "Nothing is marked. Tick the copies to remove, or use Auto-select.",
                true);
            return;
        }

        var dest = "";
        if (_action == CleanAction.Move)
        {
            // Cancelling the folder picker ends the clean-up. A chosen folder is saved as the move
            // folder before the confirmation is asked.
            var picked = Kit.AskFolders("Folder to move the marked files to", false);
            if (picked is not { Length: >= 1 }) return;
            dest = picked[0];
            // Never move files into a system location.
            if (Skip.SystemLocation(dest) is { } unsafePlace) { Say(dest + " is in a system location (" + unsafePlace + "). Choose another folder.", true); return; }
            settings.MoveFolder = dest;
            Session.Data.SaveSettings(settings);
        }

        if (!CleanDialog.Ask(owner, summary, dest, settings.VerifyBytes)) return;

        // Busy makes Mark, the tool buttons and Regroup ignore input while the cleaner runs.
        Session.Busy = true;
        _clean.IsEnabled = false;
        try
        {
            // Copied, so the worker uses the action that was confirmed even if a pill is clicked
            // during the run.
            var action = _action;
            // Progress is created on the UI thread, so its reports are posted back there and Say
            // is never called from the worker.
            IProgress<(int Done, int Total, string What)> progress = new Progress<(int Done, int Total, string What)>(p => Say($"{p.What}  ({p.Done:N0} of {p.Total:N0})", false));
            var result = await Task.Run(() => Cleaner.Run(scan, groups, action, dest, settings.VerifyBytes, Session.Data,
                (d, t, w) => progress.Report((d, t, w))));
            // Other parts of the session are told that files changed, whatever the outcome.
            Session.NotifyChanged();
            var done = action switch
            {
                CleanAction.Recycle => Fmt.Count(result.Done, "file", "files") + " (" + Fmt.Size(result.Bytes) + ") moved to the Recycle Bin. They can be restored from there; the space is freed when the bin is emptied.",
                CleanAction.Move => $"{Fmt.Count(result.Done, "file", "files")} ({Fmt.Size(result.Bytes)}) moved to {dest}. This can be undone from History.",
                _ => Fmt.Count(result.Done, "file", "files") + " replaced with hard links, freeing " + Fmt.Size(result.Bytes) + ".",
            };
            if (result.Skipped.Count > 0) done += " " + Fmt.Count(result.Skipped.Count, "file was", "files were") + " left alone.";
            // The result counts as a problem only when no file at all was handled.
            Say(done, result.Done == 0);
            Session.Say(done, result.Done == 0);
            if (result.Skipped.Count > 0)
                Dialog.ShowSkipped(owner, Fmt.Count(result.Skipped.Count, "file was", "files were") + " left where they are", result.Skipped);
        }
        catch (Exception e) { Log.Write("Clean-up: " + e); Session.NotifyChanged(); Say("The clean-up stopped: " + e.Message, true); }
        finally { Session.Busy = false; _clean.IsEnabled = true; }
    }
}
