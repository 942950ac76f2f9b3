/*
 * Holds one sidebar category entry: a fixed name, a document count and an active flag, all
 * observable through ReactiveUI so bindings refresh. The brush properties are computed afresh from
 * IsActive on every read, so the active setter announces each of them by name. When no emoji is
 * given, one is picked from the name by substring matching.
 */
using System;
using Avalonia.Media;
using ReactiveUI;

namespace PDFOrganizerWindows.Models;

public class CategoryNavItem : ReactiveObject
{
    private int _count;
    private bool _isActive;
    private string _emoji = "";

    /// <summary>
    /// Fields are assigned directly here, so construction raises no change notifications. A null or
    /// empty emoji falls back to MapEmoji; for example "Finance" contains "Fin" and gets 💰.
    /// </summary>
    public CategoryNavItem(string name, int count, bool isActive = false, string emoji = "")
    {
        Name     = name;
        _count   = count;
        _isActive = isActive;
        _emoji   = string.IsNullOrEmpty(emoji) ? MapEmoji(name) : emoji;
    }

    public string Name { get; }

    public int Count
    {
        get => _count;
        set => this.RaiseAndSetIfChanged(ref _count, value);
    }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            // The dependent brushes are raised every time the setter runs, even when the value did
            // not change, because they hold no state of their own and bindings would otherwise
            // keep the old colours.
            this.RaiseAndSetIfChanged(ref _isActive, value);
            this.RaisePropertyChanged(nameof(Background));
            this.RaisePropertyChanged(nameof(LeftIndicatorBrush));
            this.RaisePropertyChanged(nameof(TextForeground));
            this.RaisePropertyChanged(nameof(CountBackground));
            this.RaisePropertyChanged(nameof(CountForeground));
        }
    }

    public string Emoji
    {
        get => _emoji;
        set => this.RaiseAndSetIfChanged(ref _emoji, value);
    }

    public IBrush? Background =>
        IsActive
            ? new SolidColorBrush(Color.Parse("#151517"), 1)
            : Brushes.Transparent;

    public IBrush? LeftIndicatorBrush =>
        IsActive
            ? new SolidColorBrush(Color.Parse("#c8f135"), 1)
            : Brushes.Transparent;

    public IBrush? TextForeground =>
        IsActive
            ? Brushes.White
            : new SolidColorBrush(Color.Parse("#CFCFD6"), 1);

    public IBrush? CountBackground =>
        IsActive ? new SolidColorBrush(Color.Parse("#c8f135"), 1) : new SolidColorBrush(Color.Parse("#2B2B33"), 1);

    public IBrush? CountForeground =>
        IsActive ? Brushes.Black : Brushes.White;

    /// <summary>
    /// Arms are tried top to bottom with case-insensitive ordinal substring tests, so the first
    /// match wins and a name matching nothing gets 📁.
    /// </summary>
    private static string MapEmoji(string name)
    {
        return name switch
        {
            var n when n.Contains("Fin", StringComparison.OrdinalIgnoreCase)    => "💰",
            var n when n.Contains("Юрид", StringComparison.OrdinalIgnoreCase)
                    || n.Contains("Law", StringComparison.OrdinalIgnoreCase)    => "⚖\uFE0F",
            var n when n.Contains("Меди", StringComparison.OrdinalIgnoreCase)   => "🏥",
            var n when n.Contains("Обуч", StringComparison.OrdinalIgnoreCase)   => "🎓",
            var n when n.Contains("Персон", StringComparison.OrdinalIgnoreCase) => "👤",
            var n when n.Contains("Работ", StringComparison.OrdinalIgnoreCase)  => "💼",
            var n when n.Contains("Путеш", StringComparison.OrdinalIgnoreCase)  => "✈\uFE0F",
            var n when n.Contains("Книг", StringComparison.OrdinalIgnoreCase)   => "📚",
            var n when n.Contains("Страх", StringComparison.OrdinalIgnoreCase)  => "🛡\uFE0F",
            var n when n.Contains("Immo", StringComparison.OrdinalIgnoreCase)
                    || n.Contains("Immobil", StringComparison.OrdinalIgnoreCase) => "📁",
            _ => "📁"
        };
    }
}
