/*
 * Provides three stateless Avalonia value converters for bindings: a null check, a file path to
 * bitmap loader, and a colour string to brush. Each wraps a lambda in FuncValueConverter and
 * returns a fallback (null or gray) instead of throwing on empty or unreadable input.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace PDFOrganizerWindows.Converters
{
    public static class Converters
    {
        public static IValueConverter IsNotNull { get; } =
            new FuncValueConverter<object?, bool>(x => x != null);
        
        public static IValueConverter PathToBitmap { get; } =
            new FuncValueConverter<string?, Avalonia.Media.Imaging.Bitmap?>(path =>
            {
                if (string.IsNullOrEmpty(path))
                    return null;
                try
                {
                    // Loads the image from disk on every conversion; a missing or unreadable file
                    // yields null.
                    return new Avalonia.Media.Imaging.Bitmap(path);
                }
                catch
                {
                    return null;
                }
            });
        
        public static IValueConverter StringToColor { get; } =
            new FuncValueConverter<string?, Avalonia.Media.IBrush?>(hex =>
            {
                try
                {
                    // A string that fails to parse falls through to the gray brush.
                    return new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse(hex ?? ""));
                }
                catch
                {
                    return new Avalonia.Media.SolidColorBrush(Avalonia.Media.Colors.Gray);
                }
            });
    }
}
