/*
 * Remembers the chosen AI provider and the note describing its configuration; the texts come from
 * AIProviderExtensions.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public class AiProviderService : IAiProviderService
{
    public AIProvider ActiveProvider { get; private set; } = AIProvider.None;

    public string ConfigurationNote { get; private set; } = AIProvider.None.ConfigNote(string.Empty);

    public void SetProvider(AIProvider provider, string apiKey = "")
    {
        ActiveProvider = provider;
        ConfigurationNote = provider.ConfigNote(apiKey ?? string.Empty);
    }
}
