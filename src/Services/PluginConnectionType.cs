/*
 * Lists the ways a plugin can be reached: by assembly, named pipe, or HTTP.
 */
namespace PDFOrganizerWindows.Services;

public enum PluginConnectionType
{
    Assembly,
    NamedPipe,
    Http,
}
