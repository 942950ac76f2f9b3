/*
 * One-way converter from an expanded flag to an arrow glyph; ConvertBack throws.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace PDFOrganizerWindows.Converters;

/// <summary>
/// Converts a bool IsExpanded value to the correct expander arrow character.
/// </summary>
public class ExpanderArrowConverter : IValueConverter
{
    /// <summary>
    /// Only true gives the down arrow, while false, null or a non-bool value shows the right arrow.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? "▼" : "▶";

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
