/*
 * Turns a focus flag into a background brush for the category name box in one-way bindings only,
 * because ConvertBack throws.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace PDFOrganizerWindows.Converters;

/// <summary>
/// Returns a semi-transparent accent color for the name TextBox when it has
/// keyboard focus, simulating ListBoxItem:selected background on the drag handle.
/// Otherwise returns transparent so the name box has no background.
/// </summary>
public sealed class SelectionBackgroundConverter : IValueConverter
{
    /// <summary>
    /// Both brushes are created once and shared by every binding that uses this converter.
    /// </summary>
    private static readonly IBrush Selected      = new SolidColorBrush(Color.Parse("#2200A68C"));
    private static readonly IBrush NotSelected   = Brushes.Transparent;

    /// <summary>
    /// Only a boxed true gives the accent brush; false, null or any other value gives transparent.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? Selected : NotSelected;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
