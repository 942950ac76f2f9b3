/*
 * Picks a readable foreground for a background brush, in multi-bindings only: values[0] is the
 * background, values[1] the foreground to use on a light background and values[2] the one to use
 * on a dark background. A missing fallback gives near-black or near-white text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace PDFOrganizerWindows.Converters;

public sealed class ContrastForegroundConverter : IMultiValueConverter
{
    private static readonly IBrush DarkText = new SolidColorBrush(Color.FromRgb(0x1A, 0x1A, 0x1E));
    private static readonly IBrush LightText = new SolidColorBrush(Color.FromRgb(0xF0, 0xED, 0xE8));

    /// <summary>
    /// Relative luminance above 0.5 counts as light; a background that is not a solid color brush
    /// counts as dark.
    /// </summary>
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var isLight = values.Count > 0 && values[0] is ISolidColorBrush { Color: var c }
            && (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255.0 > 0.5;
        return isLight
            ? (values.Count > 1 ? values[1] as IBrush : null) ?? DarkText
            : (values.Count > 2 ? values[2] as IBrush : null) ?? LightText;
    }
}
