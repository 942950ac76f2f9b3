/*
 * Shrinks the font for long category names so they fit, in one-way bindings only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace PDFOrganizerWindows.Converters;

public sealed class CategoryNameFontSizeConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var name = value?.ToString() ?? "";
        // Names of up to 20 characters get 13, and each extra character takes off 0.15, so 30
        // characters give 13 - 10 * 0.15 = 11.5. From 40 characters on, the size stays at the
        // floor of 10, and null counts as an empty name.
        return Math.Max(10.0, 13.0 - (Math.Max(0, name.Length - 20) * 0.15));
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
