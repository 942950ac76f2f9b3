/*
 * Walks a root folder and all folders below it for *.pdf files, building each record the way the
 * library does (PdfLibraryService.CreatePdfFile), from its name alone: folders outside the library
 * say nothing about a file's category. Folders that cannot be read are skipped, so a
 * whole drive can be walked. Progress (the folder being read and the files found so far) is
 * reported at most every 100 ms and once at the end, on the caller's synchronization context, so
 * a caller on the UI thread may touch bound properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public class FileScannerService : IFileScannerService
{
    private readonly PdfLibraryService _records = new();

    public async Task<IReadOnlyList<PDFFileModel>> ScanAsync(
        string rootPath,
        Action<string, IReadOnlyList<PDFFileModel>>? onProgress = null)
    {
        if (string.IsNullOrWhiteSpace(rootPath) || !Directory.Exists(rootPath))
            return Array.Empty<PDFFileModel>();

        var context = SynchronizationContext.Current;
        var root = Path.GetFullPath(rootPath);
        var found = new List<PDFFileModel>();
        var options = new EnumerationOptions { IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };

        await Task.Run(() =>
        {
            var clock = Stopwatch.StartNew();
            var pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                try
                {
                    foreach (var file in Directory.EnumerateFiles(folder, "*.pdf", options))
                        found.Add(_records.CreatePdfFile(file, folder));
                    foreach (var sub in Directory.EnumerateDirectories(folder, "*", options))
                        pending.Push(sub);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    // An unreadable folder is skipped and the walk goes on.
                }

                if (onProgress != null && clock.ElapsedMilliseconds >= 100)
                {
                    clock.Restart();
                    var snapshot = found.ToArray();
                    if (context != null)
                        context.Post(_ => onProgress(folder, snapshot), null);
                    else
                        onProgress(folder, snapshot);
                }
            }
        });

        // Back on the caller's context here, after any progress already posted.
        onProgress?.Invoke(root, found);
        return found;
    }
}
