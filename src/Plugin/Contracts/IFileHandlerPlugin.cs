/*
 * The contract a plugin that handles files implements; a plugin connection keeps its instance.
 */
namespace PDFOrganizerWindows.Plugin.Contracts;

public interface IFileHandlerPlugin
{
}
