/*
 * Builds, in code, the control tree for one sidebar category entry: a header row with an expand
 * button and a select button, plus an indented list of child entries. Data bindings resolve
 * against the entry's own data context (HasChildren, IsExpanded, IsActive, Emoji, Name, Count,
 * Children). The two commands come from the ancestor window's data context and receive the entry
 * itself as their parameter. Converters are looked up once per build, from the root object's
 * resources or else the application's.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using System;

namespace PDFOrganizerWindows;

public partial class MainWindow : Window
{
    private static partial class CategoryItemTemplate
    {
        /// <summary>
        /// Returns a new StackPanel on every call, so each entry gets its own controls. The
        /// serviceProvider is passed on to child entries so they resolve resources the same way.
        /// </summary>
        public static Control Build(IServiceProvider? serviceProvider)
        {
            // resourceHost stays null if the provider is null, offers no IRootObjectProvider, or
            // its root is not an IResourceHost; FindConverter then falls back to
            // Application.Current.
            IResourceHost? resourceHost =
                (serviceProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject as IResourceHost;

            var panel = new StackPanel
            {
                Margin = new Thickness(0, 0, 0, 2)
            };

            // Column 0 is fixed at 24, wider than the 22-wide expander, so category buttons line
            // up whether or not a row shows its expander.
            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("24,*")
            };
            panel.Children.Add(headerGrid);

            var expanderButton = new Button
            {
                Width = 22,
                Height = 28,
                Padding = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(expanderButton, 0);
            expanderButton.Classes.Add("ghost");
            // Hiding the button for leaf categories leaves the fixed column empty, so names keep
            // the same offset.
            expanderButton.Bind(Visual.IsVisibleProperty, new Binding("HasChildren"));
            // The entry's DataContext is the category, so the command path has to go through the
            // ancestor Window's DataContext.
            expanderButton.Bind(Button.CommandProperty, WindowBinding("DataContext.ToggleCategoryExpansionCommand"));
            // An empty-path Binding yields the entry's own data context, so the command receives
            // the category it belongs to.
            expanderButton.Bind(Button.CommandParameterProperty, new Binding());
            headerGrid.Children.Add(expanderButton);

            var arrowText = new TextBlock
            {
                FontSize = 10
            };
            // The arrow text comes only from the converter; without one, the IsExpanded value is
            // bound unconverted.
            arrowText.Bind(TextBlock.TextProperty, new Binding("IsExpanded")
            {
                Converter = FindConverter(resourceHost, "ExpanderArrowConverter")
            });
            // The brush is resolved from arrowText's place in the tree and follows later changes
            // to that resource.
            arrowText.Bind(TextBlock.ForegroundProperty, arrowText.GetResourceObservable("BrushTextSecondary"));
            expanderButton.Content = arrowText;

            var categoryButton = new Button
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(8, 7),
                CornerRadius = new CornerRadius(6),
                Tag = "category"
            };
            Grid.SetColumn(categoryButton, 1);
            categoryButton.Classes.Add("ghost");
            // The nav-active class is present only while IsActive is true; its look comes from
            // styles targeting that class.
            categoryButton.BindClass("nav-active", new Binding("IsActive"), null);
            categoryButton.Bind(Button.CommandProperty, WindowBinding("DataContext.SelectCategoryCommand"));
            categoryButton.Bind(Button.CommandParameterProperty, new Binding());
            headerGrid.Children.Add(categoryButton);

            // Columns: accent bar, emoji, name filling the rest with ellipsis trimming, then the
            // count at the right edge.
            var contentGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto")
            };
            categoryButton.Content = contentGrid;

            var accentBar = new Border
            {
                Width = 3,
                Height = 16,
                CornerRadius = new CornerRadius(1.5),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 6, 0)
            };
            // The hex string reaches the converter only as ConverterParameter; the bar sits in
            // column 0 because no column is set.
            accentBar.Bind(Border.BackgroundProperty, new Binding("IsActive")
            {
                Converter = FindConverter(resourceHost, "BoolToBrushConverter"),
                ConverterParameter = "#CDDC39"
            });
            contentGrid.Children.Add(accentBar);

            var emojiText = new TextBlock
            {
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(emojiText, 1);
            emojiText.Bind(TextBlock.TextProperty, new Binding("Emoji"));
            contentGrid.Children.Add(emojiText);

            var nameText = new TextBlock
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(nameText, 2);
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            // Font size is computed from the Name value through a separate converter binding,
            // independent of the text binding above.
            nameText.Bind(TextBlock.FontSizeProperty, new Binding("Name")
            {
                Converter = FindConverter(resourceHost, "CategoryNameFontSizeConverter")
            });
            contentGrid.Children.Add(nameText);

            var countText = new TextBlock
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(countText, 3);
            countText.Bind(TextBlock.TextProperty, new Binding("Count"));
            countText.Classes.Add("subtle");
            contentGrid.Children.Add(countText);

            // The 24 left margin equals the header's expander column, so each nesting level
            // indents by one expander width.
            var childrenList = new ItemsControl
            {
                Margin = new Thickness(24, 0, 0, 0),
                ItemTemplate = new FuncDataTemplate<object>((_, _) => ChildCategoryItemTemplate.Build(serviceProvider))
            };
            childrenList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Children"));
            // Child controls stay in the tree while collapsed; only their visibility follows
            // IsExpanded.
            childrenList.Bind(Visual.IsVisibleProperty, new Binding("IsExpanded"));
            panel.Children.Add(childrenList);

            return panel;
        }

        /// <summary>
        /// FindAncestor walks up to the nearest Window, so these bindings resolve only once the
        /// entry is attached under a window.
        /// </summary>
        private static Binding WindowBinding(string path) => new Binding(path)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(Window)
            }
        };

        private static IValueConverter? FindConverter(IResourceHost? resourceHost, string key)
        {
            object? value = resourceHost != null
                ? resourceHost.FindResource(key)
                : Application.Current?.FindResource(key);
            // A missing resource or any non-converter value yields null, and the binding then
            // passes values through unconverted.
            return value as IValueConverter;
        }
    }
}
