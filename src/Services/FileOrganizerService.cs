/*
 * Copies classified files into the library: <libraryRoot>/<category folder>/<subcategory folder>,
 * with the same target rules as Smart Organize. A file whose SHA-256 is already in the library
 * (existingHashes) is skipped; a name already taken gets " (n)". The records returned point at the
 * copies and keep everything else; existingHashes gains each copied file's hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public class FileOrganizerService : IFileOrganizerService
{
    private readonly IHashService _hashService;

    public FileOrganizerService(IHashService hashService)
    {
        _hashService = hashService;
    }

    public async Task<IReadOnlyList<PDFFileModel>> OrganizeAsync(
        IEnumerable<PDFFileModel> files,
        string destinationPath,
        ISet<string> existingHashes,
        Action<int, int>? onProgress = null)
    {
        var list = files.ToList();
        var organized = new List<PDFFileModel>();
        onProgress?.Invoke(0, list.Count);

        for (int i = 0; i < list.Count; i++)
        {
            var file = list[i];
            await Task.Run(() =>
            {
                var hash = _hashService.ComputeSha256(file.Path);
                if (hash == null || !existingHashes.Add(hash))
                    return;

                var folder = SmartOrganizeService.GetTargetFolder(file, destinationPath);
                Directory.CreateDirectory(folder);
                var target = SmartOrganizeService.GetUniquePath(Path.Combine(folder, Path.GetFileName(file.Path)));
                File.Copy(file.Path, target);
                organized.Add(file with { Path = target });
            });
            onProgress?.Invoke(i + 1, list.Count);
        }

        return organized;
    }
}
