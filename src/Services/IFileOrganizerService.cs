/*
 * Contract for moving files under a destination path, given a set of existing hashes. It returns a
 * file list and reports two-integer progress.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface IFileOrganizerService
{
    Task<IReadOnlyList<PDFFileModel>> OrganizeAsync(
        IEnumerable<PDFFileModel> files,
        string destinationPath,
        ISet<string> existingHashes,
        Action<int, int>? onProgress = null);
}
