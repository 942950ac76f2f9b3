/*
 * Describes one plugin connection: its name, how it is reached, and the path, address or token
 * that connection uses.
 */
using PDFOrganizerWindows.Plugin;
using PDFOrganizerWindows.Plugin.Contracts;

namespace PDFOrganizerWindows.Services;

public class PluginConfiguration
{
    public string Name { get; set; } = string.Empty;

    public PluginConnectionType Type { get; set; }

    public string? Path { get; set; }

    public string? Url { get; set; }

    public string? BearerToken { get; set; }

    public IFileHandlerPlugin? State { get; set; }
}
