/*
 * Builds the main window's category tiles, the file-card panel and single file cards in code
 * instead of markup. Each tile binds to its own data item (Emoji, Name, Count, ProgressValue,
 * Color) and, when clicked, runs the window's SelectCategoryCommand with the category's name.
 * Theme brushes are attached through BindResource, so they follow resource changes the same way
 * the style sheet's dynamic resources do.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using PDFOrganizerWindows.Controls;

namespace PDFOrganizerWindows;

public partial class MainWindow : Window
{
    // Category tile: emoji, name and count badge on top, coloured progress bar at the bottom.
    private Button BuildCategoryTile()
    {
        var tile = new Button
        {
            Width = 148,
            Height = 104,
            Margin = new Thickness(4),
            Padding = new Thickness(12),
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12)
        };
        // The ghost class still supplies the font size, contrast foreground and hover colour. The
        // local BrushPreview binding below outranks the class's fixed background, because local
        // values take priority over style setters.
        tile.Classes.Add("ghost");
        BindResource(tile, TemplatedControl.BackgroundProperty, "BrushPreview");
        BindResource(tile, TemplatedControl.BorderBrushProperty, "BrushBorder");
        // The tile's DataContext is the category item, so the command is looked up on the
        // enclosing Window's DataContext instead.
        tile.Bind(Button.CommandProperty, new Binding("DataContext.SelectCategoryCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Window) }
        });
        // Categories are identified by name only, so two categories with the same name pass the
        // same parameter.
        tile.Bind(Button.CommandParameterProperty, new Binding("Name"));

        // The middle star row takes the leftover height, which keeps the header at the top and
        // pushes the progress bar to the bottom edge.
        var layout = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto") };
        tile.Content = layout;

        // The star middle column gives the name whatever width the emoji and badge leave, and the
        // name is trimmed with an ellipsis when it doesn't fit.
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetRow(header, 0);
        layout.Children.Add(header);

        var emoji = new TextBlock
        {
            FontSize = 18,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };
        Grid.SetColumn(emoji, 0);
        emoji.Bind(TextBlock.TextProperty, new Binding("Emoji"));
        header.Children.Add(emoji);

        var name = new TextBlock
        {
            FontSize = 11.5,
            VerticalAlignment = VerticalAlignment.Center,
            MaxLines = 1,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(name, 1);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        BindResource(name, TextBlock.ForegroundProperty, "BrushTextPrimary");
        header.Children.Add(name);

        var badge = new Border
        {
            CornerRadius = new CornerRadius(9),
            Padding = new Thickness(7, 2, 7, 2),
            Margin = new Thickness(6, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(badge, 2);
        BindResource(badge, Border.BackgroundProperty, "BrushBadgeBg");
        header.Children.Add(badge);

        var count = new TextBlock
        {
            FontSize = 11,
            FontWeight = FontWeight.Bold
        };
        count.Bind(TextBlock.TextProperty, new Binding("Count"));
        BindResource(count, TextBlock.ForegroundProperty, "BrushTextPrimary");
        badge.Child = count;

        // With a range of 0 to 100, ProgressValue is read as a percentage: 25 fills a quarter of
        // the bar.
        var progress = new ProgressBar
        {
            Minimum = 0,
            Maximum = 100,
            Height = 6
        };
        Grid.SetRow(progress, 2);
        progress.Bind(RangeBase.ValueProperty, new Binding("ProgressValue"));
        BindResource(progress, TemplatedControl.BackgroundProperty, "BrushBorder");
        // The converter is fetched once, when the tile is built, so it must already be reachable
        // from the window at that point.
        progress.Bind(TemplatedControl.ForegroundProperty, new Binding("Color")
        {
            Converter = this.FindResource("HexToBrushConverter") as IValueConverter
        });
        layout.Children.Add(progress);

        return tile;
    }

    // Items panel for the file cards.
    private WrapPanel BuildFilesPanel()
    {
        return new WrapPanel { Orientation = Orientation.Horizontal };
    }

    // Single file card.
    private FileCardView BuildFileCard()
    {
        // The bottom margin of 10, against 4 on the other sides, leaves a wider gap between
        // wrapped rows of cards.
        return new FileCardView
        {
            Width = 218,
            Margin = new Thickness(4, 4, 4, 10)
        };
    }

    private static void BindResource(Control target, AvaloniaProperty property, string key)
    {
        // GetResourceObservable emits the current value and emits again whenever the resource
        // changes, for example on a theme switch.
        target.Bind(property, target.GetResourceObservable(key));
    }
}
