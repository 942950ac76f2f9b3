/*
 * Holds the fixed text and styling for one numbered step in the help section.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFOrganizerWindows.Models;

/// <summary>Один шаг в разделе справки.</summary>
public class HelpStep : ObservableObject
{
    /// <summary>
    /// Plain auto-properties raise no change notifications, so values changed after construction do
    /// not reach bindings.
    /// </summary>
    public int Number { get; set; }
    public string Emoji { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string AccentColor { get; set; }

    public HelpStep(int number, string emoji, string title, string description, string accentColor)
    {
        Number = number;
        Emoji = emoji;
        Title = title;
        Description = description;
        AccentColor = accentColor;
    }
}
