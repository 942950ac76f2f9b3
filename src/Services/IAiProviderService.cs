/*
 * Contract exposing the active AI provider and a configuration note, both changed through
 * SetProvider with an optional key.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface IAiProviderService
{
    AIProvider ActiveProvider { get; }
    string ConfigurationNote { get; }

    void SetProvider(AIProvider provider, string apiKey = "");
}
