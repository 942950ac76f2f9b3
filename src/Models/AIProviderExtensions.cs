/*
 * Maps each AIProvider value to a display name and a short status note, and treats any other value
 * as local classification.
 */
namespace PDFOrganizerWindows.Models;

public static class AIProviderExtensions
{
    public static string DisplayName(this AIProvider provider) => provider switch
    {
        AIProvider.OpenAI => "OpenAI",
        AIProvider.Gemini => "Gemini",
        AIProvider.OpenRouter => "OpenRouter",
        _ => "None"
    };

    /// <summary>
    /// The note reflects only whether the key is blank, not whether it is valid.
    /// </summary>
    public static string ConfigNote(this AIProvider provider, string apiKey) => provider switch
    {
        AIProvider.OpenAI => string.IsNullOrWhiteSpace(apiKey) ? "OpenAI выбран. Введите API-ключ позже." : "OpenAI выбран. API-ключ сохранён.",
        AIProvider.Gemini => string.IsNullOrWhiteSpace(apiKey) ? "Gemini выбран. Введите API-ключ." : "Gemini выбран. API-ключ сохранён.",
        AIProvider.OpenRouter => string.IsNullOrWhiteSpace(apiKey) ? "OpenRouter выбран. Введите API-ключ." : "OpenRouter выбран. API-ключ сохранён.",
        _ => "Локальная классификация включена."
    };
}
