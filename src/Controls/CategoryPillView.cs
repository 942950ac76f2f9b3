/*
 * A small rounded label for a category name. Its template is a Border named PillContainer holding
 * a TextBlock named PillText; Resources/Styles.axaml styles both parts.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;

namespace PDFOrganizerWindows.Controls;

public class CategoryPillView : TemplatedControl
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<CategoryPillView, string?>(nameof(Text));

    public string? Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public CategoryPillView()
    {
        Template = new FuncControlTemplate<CategoryPillView>((pill, scope) =>
        {
            var text = new TextBlock { Name = "PillText" };
            text[!TextBlock.TextProperty] = pill[!TextProperty];
            var border = new Border { Name = "PillContainer", Child = text };
            scope.Register(text.Name, text);
            scope.Register(border.Name, border);
            return border;
        });
    }
}
