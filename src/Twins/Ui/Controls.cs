using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Twins.Core;

namespace Twins.Ui;

/// <summary>A figure with its label above and an optional line under it.</summary>
public sealed class Stat : StackPanel
{
    private readonly TextBlock _value, _sub;

    public Stat(string label, double size = 20, bool bold = false)
    {
        _value = Kit.T("–", size, bold: bold);
        _sub = Kit.T("", 11.5, Kit.Faint);
        Children.Add(Kit.T(label, 12, Kit.Dim));
        Children.Add(_value);
        Children.Add(_sub);
    }

    /// <summary>A null sub leaves the line under the figure as it was.</summary>
    public void Set(string value, string? sub = null, Brush? brush = null)
    {
        _value.Text = value;
        _value.Foreground = brush ?? Kit.Fg;
        if (sub is not null) _sub.Text = sub;
        _sub.Visibility = _sub.Text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
    }
}

/// <summary>A bar filled to a percentage.</summary>
public sealed class Meter : ProgressBar
{
    public Meter(double height)
    {
        Height = height;
        Maximum = 100;
        Foreground = Kit.Accent;
        Background = Kit.Panel2;
        BorderThickness = new Thickness(0);
    }

    public void Set(double pct) => Value = Math.Clamp(pct, 0, 100);
}

/// <summary>The selected file's picture, when it is one Windows can open, and its details.</summary>
public sealed class Preview : Border
{
    private readonly Image _image = new() { Stretch = Stretch.Uniform, MaxHeight = 300, Margin = new Thickness(0, 0, 0, 12) };
    private readonly StackPanel _details = new();
    private DupFile? _file;

    public Preview()
    {
        Background = Kit.Panel;
        BorderBrush = Kit.Line;
        BorderThickness = new Thickness(1);
        CornerRadius = new CornerRadius(9);
        Padding = new Thickness(14);
        Child = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = Kit.Stack(0, _image, _details) };
        Show(null);
    }

    public async void Show(DupFile? file)
    {
        _file = file;
        _image.Source = null;
        _details.Children.Clear();
        if (file is null)
        {
            _details.Children.Add(Kit.T("Select a file to see it here.", 12.5, Kit.Dim, wrap: true));
            return;
        }
        foreach (var (text, size, brush) in new (string, double, Brush)[]
        {
            (file.Name, 14, Kit.Fg), (file.Folder, 12, Kit.Dim), (file.SizeText + (file.Pixels.Length > 0 ? "  ·  " + file.Pixels : ""), 12.5, Kit.Dim),
            ("Created " + file.CreatedText + "  ·  modified " + file.ModifiedText, 12.5, Kit.Dim), (file.Match, 12.5, Kit.Accent),
            (file.Links.Count > 0 ? "Also named: " + string.Join(", ", file.Links) : "", 12, Kit.Faint),
        })
        {
            if (text.Length == 0) continue;
            var line = Kit.T(text, size, brush, size == 14, true);
            line.Margin = new Thickness(0, 0, 0, 4);
            _details.Children.Add(line);
        }
        if (!Kinds.Decodable(file.Name)) return;
        // Decoded off the window's thread; a picture that arrives after another file was picked
        // is dropped.
        var picture = await Task.Run(() => Load(file.Path));
        if (ReferenceEquals(_file, file)) _image.Source = picture;
    }

    private static BitmapSource? Load(string path)
    {
        try
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(path);
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = 600;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        catch (Exception e)
        {
            Log.Write($"Preview {path}: {e.Message}");
            return null;
        }
    }
}

/// <summary>A plain grid of text: a heading row, then the rows, each cell in its own colour.</summary>
public sealed class Table : Grid
{
    private readonly (string Title, double Width, bool Right)[] _columns;

    /// <summary>Each column's width is its share of the table's; Right aligns its cells right.</summary>
    public Table(params (string Title, double Width, bool Right)[] columns)
    {
        _columns = columns;
        foreach (var column in columns) ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(column.Width, GridUnitType.Star) });
    }

    public void SetRows(IEnumerable<string[]> rows, Func<int, int, Brush> colour)
    {
        Children.Clear();
        RowDefinitions.Clear();
        Add(-1, _columns.Select(c => c.Title).ToArray(), (_, _) => Kit.Dim);
        var r = 0;
        foreach (var row in rows) Add(r++, row, colour);
    }

    private void Add(int r, string[] cells, Func<int, int, Brush> colour)
    {
        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        for (var c = 0; c < cells.Length && c < _columns.Length; c++)
        {
            var cell = Kit.T(cells[c], r < 0 ? 11.5 : 13, colour(r, c), r < 0, true);
            cell.Margin = new Thickness(0, 5, 12, 5);
            cell.TextAlignment = _columns[c].Right ? TextAlignment.Right : TextAlignment.Left;
            SetRow(cell, RowDefinitions.Count - 1);
            SetColumn(cell, c);
            Children.Add(cell);
        }
    }
}
