/*
 * Colours a bool, green for true and red for false, in one-way bindings only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace PDFOrganizerWindows.Converters;

public sealed class BoolToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null or non-bool input returns null, leaving the target without a brush.
        if (value is bool b)
            return b ? Brushes.Green : Brushes.Red;
        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
