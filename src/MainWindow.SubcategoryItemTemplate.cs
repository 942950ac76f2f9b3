/*
 * Builds the controls for each subcategory entry in the navigation list and supplies a horizontal
 * wrapping items panel. Both templates are static and shared, but each call to their factory
 * creates new controls, so no control is reused between items. Every entry is a button holding a
 * three-column grid with an icon, the bound name and the bound count. Clicking it runs the window
 * view model's SelectCategoryCommand and passes the entry's own item.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Themes;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using Avalonia.Controls.Primitives;
using CommunityToolkit.Mvvm.Input;

namespace PDFOrganizerWindows
{
    public partial class MainWindow : Window
    {
        // Item template for a subcategory entry in the navigation list.
        private static readonly FuncDataTemplate<object> SubcategoryItemTemplate =
            new FuncDataTemplate<object>((item, scope) => BuildSubcategoryButton());

        // Child entries under a category in the tree are built like subcategory entries.
        private static class ChildCategoryItemTemplate
        {
            public static Control Build(IServiceProvider? serviceProvider) => BuildSubcategoryButton();
        }

        // Items panel that lays out its children horizontally and wraps.
        private static readonly FuncTemplate<Panel?> HorizontalWrapPanelTemplate =
            new FuncTemplate<Panel?>(() => new WrapPanel { Orientation = Orientation.Horizontal });

        /// <summary>
        /// Called once per item by the template; the bindings below resolve against the item that
        /// the list sets as the button's DataContext.
        /// </summary>
        private static Control BuildSubcategoryButton()
        {
            var button = new Button
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(8, 5, 8, 5),
                CornerRadius = new CornerRadius(6),
                Margin = new Thickness(0, 0, 0, 1),
                Tag = "subcategory"
            };
            button.Classes.Add("ghost");
            // The nav-active class is present only while the item's IsActive is true.
            button.BindClass("nav-active", new Binding("IsActive"), null);
            // The button's DataContext is the subcategory item, so the command is found by walking
            // up to the Window and reading its DataContext instead.
            button.Bind(Button.CommandProperty, new Binding("DataContext.SelectCategoryCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(Window)
                }
            });
            // A path-less binding hands the item itself to the command as its parameter.
            button.Bind(Button.CommandParameterProperty, new Binding());

            // The icon and count columns size to their content, and the name gets the remaining
            // width, where it is trimmed with an ellipsis.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
            };

            var icon = new TextBlock
            {
                Text = "📄",
                FontSize = 11,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var name = new TextBlock
            {
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(name, 1);
            name.Bind(TextBlock.TextProperty, new Binding("Name"));
            // A dynamic resource lets the name colour follow changes to the BrushTextSecondary
            // resource while the entry is shown.
            name.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("BrushTextSecondary"));
            grid.Children.Add(name);

            var count = new TextBlock
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(count, 2);
            count.Bind(TextBlock.TextProperty, new Binding("Count"));
            count.Classes.Add("subtle");
            grid.Children.Add(count);

            button.Content = grid;
            return button;
        }
    }
}
