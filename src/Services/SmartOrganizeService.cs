/*
 * Runs the one-shot smart organize flow. It scans the chosen drives for PDFs, drops byte-identical
 * duplicates by SHA-256 and copies the rest into a named folder under the destination root. It
 * then classifies the copies and moves each one into a category subfolder. Progress goes through
 * the optional onStatus and onProgress callbacks, with progress held at 0 of 0 during the scan.
 * The destination folder is created before scanning so its own contents can be left out of the
 * results, and source files are only read and copied, never moved.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public class SmartOrganizeService : ISmartOrganizeService
{
    private readonly IFileScannerService _scanner;
    private readonly IAiClassifierService _classifier;
    private readonly IHashService _hashService;

    public SmartOrganizeService(IFileScannerService scanner, IAiClassifierService classifier, IHashService hashService)
    {
        _scanner = scanner;
        _classifier = classifier;
        _hashService = hashService;
    }

    public async Task<SmartOrganizeResult> RunAsync(
        string destinationRoot,
        string folderName,
        AIProvider provider,
        string? openAIKey = null,
        string? geminiKey = null,
        string? openRouterKey = null,
        string openRouterModel = "meta-llama/llama-3.3-70b-instruct",
        DriveScanScope scanScope = DriveScanScope.Both,
        Action<string>? onStatus = null,
        Action<int, int>? onProgress = null)
    {
        // Turns the user-chosen name into a single folder name that is valid on disk; see
        // SanitizeFolderName.
        var safeFolderName = SanitizeFolderName(folderName);
        var destinationFolder = Path.Combine(destinationRoot, safeFolderName);
        Directory.CreateDirectory(destinationFolder);

        onStatus?.Invoke(LocalizationManager.Instance.T("smartSearching"));
        onProgress?.Invoke(0, 0);

        var allPaths = await FindAllPdfPathsAsync(destinationFolder, scanScope);
        var seenHashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var toCopy = new List<string>();
        foreach (var path in allPaths)
        {
            // The first path seen for a hash is kept and later paths with the same hash are
            // dropped; files whose hash comes back null are skipped entirely.
            var hash = _hashService.ComputeSha256(path);
            if (hash != null && seenHashes.Add(hash))
                toCopy.Add(path);
        }

        var models = new List<PDFFileModel>();
        int total = toCopy.Count;
        for (int i = 0; i < total; i++)
        {
            var sourcePath = toCopy[i];
            onStatus?.Invoke(LocalizationManager.Instance.T("smartCopying", i + 1, total, Path.GetFileName(sourcePath)));
            onProgress?.Invoke(i + 1, total);
            // Same-named files from different folders get numbered names, so copies do not
            // overwrite each other.
            var destPath = GetUniquePath(Path.Combine(destinationFolder, Path.GetFileName(sourcePath)));
            try
            {
                File.Copy(sourcePath, destPath);
            }
            catch
            {
                // A failed copy is skipped silently and is not counted in CopiedCount.
                continue;
            }
            models.Add(new PDFFileModel { Path = destPath });
        }

        // When nothing was copied the classifier is not called; FoundCount still counts every path
        // found, duplicates included.
        if (models.Count == 0)
        {
            return new SmartOrganizeResult
            {
                DestinationFolder = destinationFolder,
                FoundCount = allPaths.Count,
                CopiedCount = 0,
                Files = Array.Empty<PDFFileModel>()
            };
        }

        onStatus?.Invoke(LocalizationManager.Instance.T("smartAnalyzing"));
        // The classifier receives the copies' paths, so the moves below act on the copies, not on
        // the originals.
        var classified = (await _classifier.ClassifyAsync(models, provider, openAIKey, geminiKey, openRouterKey, openRouterModel, null)).ToList();

        var moved = new List<PDFFileModel>(classified.Count);
        for (int i = 0; i < classified.Count; i++)
        {
            var file = classified[i];
            onStatus?.Invoke($"Сортировка {i + 1} из {classified.Count}...");
            onProgress?.Invoke(i + 1, classified.Count);
            var targetFolder = GetTargetFolder(file, destinationFolder);
            Directory.CreateDirectory(targetFolder);
            var newPath = GetUniquePath(Path.Combine(targetFolder, Path.GetFileName(file.Path)));
            try
            {
                // If the move fails, the file stays at its copy path and its unmoved model is kept
                // in the result.
                File.Move(file.Path, newPath);
                moved.Add(file with { Path = newPath });
            }
            catch
            {
                moved.Add(file);
            }
        }

        return new SmartOrganizeResult
        {
            DestinationFolder = destinationFolder,
            FoundCount = allPaths.Count,
            CopiedCount = models.Count,
            Files = moved
        };
    }

    private async Task<List<string>> FindAllPdfPathsAsync(string destinationFolder, DriveScanScope scanScope)
    {
        var result = new List<string>();
        // Only ready drives are scanned; Both accepts any drive type, while the other scopes match
        // Fixed or Removable exactly.
        var drives = DriveInfo.GetDrives()
            .Where(d => d.IsReady)
            .Where(d =>
            {
                if (scanScope == DriveScanScope.Both)
                    return true;
                if (scanScope == DriveScanScope.Fixed && d.DriveType == DriveType.Fixed)
                    return true;
                return scanScope == DriveScanScope.Removable && d.DriveType == DriveType.Removable;
            })
            .ToList();

        foreach (var drive in drives)
        {
            try
            {
                // A drive that throws while scanning is skipped, so one unreadable drive does not
                // stop the run.
                var list = await _scanner.ScanAsync(drive.RootDirectory.FullName, null);
                result.AddRange(list.Select(f => f.Path));
            }
            catch { /* skip drives that are not accessible */ }
        }

        // Paths under the destination folder are excluded by a case-insensitive prefix test that
        // ends in a separator, so a sibling folder whose name starts alike is kept; a path
        // reported twice is kept only once.
        var destinationFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(destinationFolder)) + Path.DirectorySeparatorChar;
        return result
            .Where(p => !p.StartsWith(destinationFull, StringComparison.OrdinalIgnoreCase))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// A custom category name takes precedence over the built-in category, and a subcategory adds a
    /// nested folder in either case. Built-in names come from FolderName for the current UI
    /// language, so the same category can land in different folders under different languages.
    /// </summary>
    internal static string GetTargetFolder(PDFFileModel file, string root)
    {
        if (!string.IsNullOrWhiteSpace(file.CustomCategoryName))
        {
            if (!string.IsNullOrWhiteSpace(file.SubcategoryName))
                return Path.Combine(root, file.CustomCategoryName, file.SubcategoryName);
            return Path.Combine(root, file.CustomCategoryName);
        }
        var lang = LocalizationManager.Instance.CurrentLanguage;
        var category = file.Category.FolderName(lang);
        var categoryPath = Path.Combine(root, category);
        if (file.Subcategory == PDFSubcategory.None)
            return categoryPath;
        var sub = file.Subcategory.FolderName(lang);
        return Path.Combine(categoryPath, sub);
    }

    /// <summary>
    /// Appends ' (n)' before the extension until the name is free: if report.pdf and report (1).pdf
    /// exist, the result is report (2).pdf.
    /// </summary>
    internal static string GetUniquePath(string path)
    {
        var dir = Path.GetDirectoryName(path) ?? string.Empty;
        var name = Path.GetFileNameWithoutExtension(path);
        var ext = Path.GetExtension(path);
        var candidate = path;
        int index = 1;
        while (File.Exists(candidate))
        {
            candidate = Path.Combine(dir, $"{name} ({index}){ext}");
            index++;
        }
        return candidate;
    }

    /// <summary>
    /// Blank input falls back to the Windows user name. Each invalid file-name character becomes
    /// '-', and leading or trailing dashes are trimmed, so 'Docs:Work' becomes 'Docs-Work'. A name
    /// that is blank after replacement becomes 'PDF'.
    /// </summary>
    private static string SanitizeFolderName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            name = Environment.UserName;
        name = name.Trim();
        foreach (var c in Path.GetInvalidFileNameChars())
            name = name.Replace(c, '-');
        name = name.Trim('-');
        return string.IsNullOrWhiteSpace(name) ? "PDF" : name;
    }
}
