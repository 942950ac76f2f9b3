/*
 * Reports whether a bound value is present, as a bool, in one-way bindings only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace PDFOrganizerWindows.Converters;

public sealed class NotNullConverter : IValueConverter
{
    /// <summary>
    /// The result is always a boxed true or false.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
