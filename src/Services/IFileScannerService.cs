/*
 * Contract for scanning a root path for PDFs, with a callback that takes a string and a file list.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface IFileScannerService
{
    Task<IReadOnlyList<PDFFileModel>> ScanAsync(
        string rootPath,
        Action<string, IReadOnlyList<PDFFileModel>>? onProgress = null);
}
