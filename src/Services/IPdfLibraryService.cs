/*
 * Contract holding library state (path, status message, files and category names), with async path
 * setting and loading, filtering by category name, adding a category and replacing the file list.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface IPdfLibraryService
{
    string LibraryPath { get; }
    string StatusMessage { get; }
    IReadOnlyList<PDFFileModel> Files { get; }
    IReadOnlyList<string> CategoryNames { get; }

    Task SetLibraryPathAsync(string path);
    Task SetDestinationPathAsync(string path);
    Task LoadLibraryAsync();
    IReadOnlyList<PDFFileModel> FilterFiles(string category);
    void AddCategory(string category);
    void SetFiles(IEnumerable<PDFFileModel> files);
    FileSystemSnapshot RefetchFromDisk();
    void CommitRefetch(FileSystemSnapshot snapshot);
    bool RefreshFilesIfChanged();
}
