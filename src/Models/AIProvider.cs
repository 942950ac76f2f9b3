/*
 * Enums for the chosen AI provider, the light or dark theme, and which source produced a
 * classification, each with fixed integer values.
 */
namespace PDFOrganizerWindows.Models;

public enum AIProvider
{
    None = 0,
    OpenAI = 1,
    Gemini = 2,
    OpenRouter = 3,
}

public enum ThemeMode
{
    Dark = 0,
    Light = 1
}

public enum ClassificationSource
{
    Local = 0,
    OpenAI = 1,
    Gemini = 2,
    OpenRouter = 3,
    Fallback = 4
}
