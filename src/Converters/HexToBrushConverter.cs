/*
 * Turns a colour string into a brush for one-way bindings; ConvertBack throws.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace PDFOrganizerWindows.Converters;

public sealed class HexToBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A new brush is built on every call, and null, empty or non-string values give a
        // transparent brush without parsing.
        return value is string hex && !string.IsNullOrEmpty(hex)
            ? new SolidColorBrush(Color.Parse(hex))
            : Brushes.Transparent;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
