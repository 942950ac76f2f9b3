/*
 * Holds the in-memory list of PDF records for one library folder and the category names offered
 * for filtering. Scanning walks the folder tree for *.pdf files and builds each record through
 * CreatePdfFile. That method derives category and subcategory from the folder path or from
 * filename guesses, then merges in locally stored added dates, review flags and page counts.
 * Record ids survive rescans because paths are matched case-insensitively. Each operation sets a
 * localized status message, and the category list is rebuilt after anything that can change it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services
{
    public class PdfLibraryService : IPdfLibraryService
    {
        private readonly List<PDFFileModel> _files = new();
        private readonly List<string> _categories = new();
        private readonly AddedDateStore _addedDateStore = new();
        private readonly NeedsReviewStore _needsReviewStore = new();
        private readonly PageCountStore _pageCountStore = new();

        public IReadOnlyList<PDFFileModel> Files => _files;
        public IReadOnlyList<string> CategoryNames => _categories;
        public string LibraryPath { get; private set; } = string.Empty;
        public string DestinationPath { get; private set; } = string.Empty;
        public string StatusMessage { get; private set; } = "Library not selected.";

        public PdfLibraryService()
        {
            StatusMessage = LocalizationManager.Instance.T("libraryNotSelected");
            RefreshCategoryNames();
        }

        /// <summary>
        /// A null path is stored as empty text. The library is then reloaded straight away, which
        /// clears the file list when the path is empty or missing.
        /// </summary>
        public async Task SetLibraryPathAsync(string path)
        {
            LibraryPath = path ?? string.Empty;
            StatusMessage = string.IsNullOrWhiteSpace(path)
                ? LocalizationManager.Instance.T("libraryNotSelected")
                : LocalizationManager.Instance.T("selectedLibrary", Path.GetFileName(path));
            await LoadLibraryAsync();
        }

        /// <summary>
        /// Only records the destination and updates the status; nothing is scanned or checked on
        /// disk.
        /// </summary>
        public Task SetDestinationPathAsync(string path)
        {
            DestinationPath = path ?? string.Empty;
            StatusMessage = string.IsNullOrWhiteSpace(path)
                ? LocalizationManager.Instance.T("destinationNotSelected")
                : LocalizationManager.Instance.T("selectedDestination", Path.GetFileName(path));
            return Task.CompletedTask;
        }

        public async Task LoadLibraryAsync()
        {
            RefreshCategoryNames();

            // An unset or missing folder empties the list instead of keeping the old records.
            if (string.IsNullOrWhiteSpace(LibraryPath) || !Directory.Exists(LibraryPath))
            {
                _files.Clear();
                StatusMessage = LocalizationManager.Instance.T("libraryNotFound");
                return;
            }

            StatusMessage = LocalizationManager.Instance.T("scanningLibrary");
            // The walk runs on a pool thread into a snapshot, and _files is swapped only
            // afterwards, so the old list stays intact during the scan. The commit runs back in the
            // caller's context, so a caller on the UI thread never reads the lists mid-change.
            var snapshot = await Task.Run(RefetchFromDisk);
            CommitRefetch(snapshot);
        }

        /// <summary>
        /// Walks the library folder and builds the records without touching _files; ids of
        /// already known files are kept across a refresh so each file keeps the same record id.
        /// Throws when the folder cannot be read.
        /// </summary>
        public FileSystemSnapshot RefetchFromDisk()
        {
            var rootDirectory = Path.GetFullPath(LibraryPath);
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
            var previousIds = new Dictionary<string, Guid>();
            foreach (var existing in _files.ToList())
                previousIds[existing.Path.ToLowerInvariant()] = existing.Id;

            var scanned = new List<PDFFileModel>();
            foreach (var file in Directory.EnumerateFiles(rootDirectory, "*.pdf", options))
                scanned.Add(CreatePdfFile(file, rootDirectory, PreservedIdFor(previousIds, file)));
            return new FileSystemSnapshot(scanned);
        }

        /// <summary>
        /// Swaps in the records of a snapshot and rebuilds the status and the category names.
        /// </summary>
        public void CommitRefetch(FileSystemSnapshot snapshot)
        {
            _files.Clear();
            _files.AddRange(snapshot.Files);

            StatusMessage = _files.Count == 0
                ? LocalizationManager.Instance.T("libraryEmpty")
                : LocalizationManager.Instance.T("libraryScanned", _files.Count);
            RefreshCategoryNames();
        }

        /// <summary>
        /// Background check: walks the library and commits the result on the UI thread only when
        /// a file was added, removed, resized or rewritten since the last load; true then.
        /// </summary>
        public bool RefreshFilesIfChanged()
        {
            if (string.IsNullOrWhiteSpace(LibraryPath) || !Directory.Exists(LibraryPath))
                return false;

            var snapshot = RefetchFromDisk();
            static string Key(PDFFileModel f) => $"{f.Path.ToLowerInvariant()}|{f.SizeBytes}|{f.FileModifiedUtc.Ticks}";
            if (snapshot.Files.Select(Key).ToHashSet().SetEquals(_files.ToList().Select(Key)))
                return false;

            Avalonia.Threading.Dispatcher.UIThread.Post(() => CommitRefetch(snapshot));
            return true;
        }

        /// <summary>
        /// Performs the same walk as LoadLibraryAsync for any given root, but on the calling flow.
        /// It clears _files before checking the folder, so an invalid root leaves the list empty.
        /// </summary>
        public async Task ScanLibraryAsync(string rootPath)
        {
            var previousIds = new Dictionary<string, Guid>();
            foreach (var existing in _files)
                previousIds[existing.Path.ToLowerInvariant()] = existing.Id;

            _files.Clear();
            RefreshCategoryNames();

            if (string.IsNullOrWhiteSpace(rootPath) || !Directory.Exists(rootPath))
            {
                StatusMessage = LocalizationManager.Instance.T("scanRootNotFound");
                return;
            }

            StatusMessage = LocalizationManager.Instance.T("scanningFolder");
            // Yields to the caller for 50 ms before the synchronous enumeration below, which runs
            // on whatever context resumes after the delay.
            await Task.Delay(50);

            var rootDirectory = Path.GetFullPath(rootPath);
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };

            foreach (var filePath in Directory.EnumerateFiles(rootDirectory, "*.pdf", options))
            {
                _files.Add(CreatePdfFile(filePath, rootDirectory, PreservedIdFor(previousIds, filePath)));
            }

            StatusMessage = _files.Count == 0
                ? LocalizationManager.Instance.T("noFiles")
                : LocalizationManager.Instance.T("libraryScanned", _files.Count);
            RefreshCategoryNames();
        }

        /// <summary>
        /// The three special names are matched exactly and case-sensitively. Any other name is
        /// first tried as a built-in folder name; only if that gives Other are files matched by
        /// custom category name, ignoring case. Each branch returns a new list.
        /// </summary>
        public IReadOnlyList<PDFFileModel> FilterFiles(string category)
        {
            if (category == "All Files")
                return _files.ToList();
            if (category == "New Files")
                return _files.Where(f => f.IsNew).ToList();
            if (category == "Needs Review")
                return _files.Where(f => f.NeedsReview).ToList();
            
            // Check built-in categories first
            var builtInCategory = PdfCategoryExtensions.FromFolderName(category);
            if (builtInCategory != PDFCategory.Other)
                return _files.Where(f => f.Category == builtInCategory).ToList();

            return _files.Where(f => string.Equals(f.CustomCategoryName, category, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Blank names are ignored with no status change. The custom category list is loaded fresh
        /// on each call, and the manager decides whether the name already exists.
        /// </summary>
        public void AddCategory(string category)
        {
            if (string.IsNullOrWhiteSpace(category)) return;
            var manager = CustomCategoryManager.Load();
            if (manager.AddCustomCategory(category))
            {
                StatusMessage = LocalizationManager.Instance.T("categoryAdded", category);
                RefreshCategoryNames();
            }
            else
            {
                StatusMessage = LocalizationManager.Instance.T("categoryExists", category);
            }
        }

        /// <summary>
        /// Materializes the input before clearing, so a sequence built from _files itself is read
        /// fully before the list is emptied.
        /// </summary>
        public void SetFiles(IEnumerable<PDFFileModel> files)
        {
            var list = files.ToList();
            _files.Clear();
            _files.AddRange(list);
            StatusMessage = LocalizationManager.Instance.T("updatedFilesCount", _files.Count);
            RefreshCategoryNames();
        }

        /// <summary>
        /// Returns the previously assigned record id for a file path, so a
        /// library refresh can re-create the same <see cref="PDFFileModel"/>
        /// with its earlier id.
        /// </summary>
        private static Guid? PreservedIdFor(Dictionary<string, Guid> previousIds, string path)
            => previousIds.TryGetValue(path.ToLowerInvariant(), out var id) ? id : null;

        /// <summary>
        /// Folder position decides the category. With root R, the path R\X\Y\a.pdf splits into [X,
        /// Y, a.pdf]: X becomes the built-in category if FromFolderName recognizes it, otherwise
        /// the custom category name, and Y becomes the subcategory. R\X\a.pdf sets only the
        /// category, and R\a.pdf sets neither, leaving both to the filename guesses.
        /// </summary>
        internal PDFFileModel CreatePdfFile(string path, string rootDirectory, Guid? preservedId = null)
        {
            var relative = Path.GetRelativePath(rootDirectory, path);
            var parts = relative.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            var category = PDFCategory.Other;
            var subcategory = PDFSubcategory.None;
            string? subcategoryName = null;
            string? customCategoryName = null;

            if (parts.Length > 1)
            {
                var firstPart = parts[0];
                var parsed = PdfCategoryExtensions.FromFolderName(firstPart);
                if (parsed != PDFCategory.Other)
                {
                    category = parsed;
                    if (parts.Length > 2)
                    {
                        subcategoryName = parts[1];
                        subcategory = PdfSubcategoryExtensions.FromFolderName(subcategoryName);
                    }
                }
                else
                {
                    customCategoryName = firstPart;
                    if (parts.Length > 2)
                    {
                        subcategoryName = parts[1];
                        subcategory = PdfSubcategoryExtensions.FromFolderName(subcategoryName);
                    }
                }
            }

            // If it's still Other, try to guess by filename keywords
            if (category == PDFCategory.Other && string.IsNullOrWhiteSpace(customCategoryName))
            {
                category = ClassificationHelpers.GuessCategory(path);
            }

            // Guessing runs only when the folder gave no subcategory name. A folder name that
            // FromFolderName maps to None still keeps its raw text in SubcategoryName.
            if (subcategory == PDFSubcategory.None && string.IsNullOrWhiteSpace(subcategoryName))
            {
                subcategory = ClassificationHelpers.GuessSubcategory(path);
                subcategoryName = subcategory == PDFSubcategory.None
                    ? null
                    : subcategory.FolderName();
            }

            var scanState = ClassificationHelpers.GuessScanState(path);

            // The first time a path is seen, its file creation time becomes the added date and is
            // stored, so later scans report the same date.
            DateTime? persistedAdded = _addedDateStore.GetAddedDate(path);
            if (!persistedAdded.HasValue)
            {
                persistedAdded = File.GetCreationTimeUtc(path);
                _addedDateStore.SetAddedDate(path, persistedAdded.Value);
            }

            var needsReview = _needsReviewStore.NeedsReview(path);
            ReviewReason? reviewReason = null;
            var reasonRaw = _needsReviewStore.ReviewReason(path);
            // A reason text that is not a ReviewReason name leaves ReviewReason null, while
            // NeedsReview can still be true because presence in the store alone sets that flag.
            if (!string.IsNullOrWhiteSpace(reasonRaw) &&
                Enum.TryParse<ReviewReason>(reasonRaw, ignoreCase: true, out var parsedReason))
            {
                reviewReason = parsedReason;
            }

            // Page counts come only from the cache here; a file that was never counted gets 0 and
            // skips the rule below.
            var cachedPageCount = _pageCountStore.GetPageCount(path);
            
            // Collection/Book heuristic: > 30 pages -> Tech (unless already in Tech or a custom category)
            if (cachedPageCount.HasValue && cachedPageCount.Value > AiClassifierService.BookPageCount && category != PDFCategory.Tech && customCategoryName == null)
            {
                // Example: 31 cached pages move a file from a built-in category to Tech and drop
                // its subcategory. 30 pages, or any custom category, keep the folder result.
                category = PDFCategory.Tech;
                subcategory = PDFSubcategory.None;
                subcategoryName = null;
            }

            long sizeBytes = -1;
            DateTime modifiedUtc = DateTime.MinValue;
            try
            {
                var fileInfo = new FileInfo(path);
                sizeBytes = fileInfo.Length;
                modifiedUtc = fileInfo.LastWriteTimeUtc;
            }
            catch
            {
                // File disappeared between enumeration and stat — size and
                // modification time stay unknown.
            }

            // IsAnalyzed is always true and the source is always Local, since every field comes
            // from paths and local stores. AddedDate is normalized to UTC.
            return new PDFFileModel
            {
                Id = preservedId ?? Guid.NewGuid(),
                Path = path,
                Category = category,
                Subcategory = subcategory,
                SubcategoryName = subcategoryName,
                CustomCategoryName = customCategoryName,
                IsAnalyzed = true,
                NeedsReview = needsReview,
                ReviewReason = reviewReason,
                ScanState = scanState,
                AddedDate = persistedAdded.Value.ToUniversalTime(),
                PageCount = cachedPageCount ?? 0,
                ClassificationSource = ClassificationSource.Local,
                SizeBytes = sizeBytes,
                FileModifiedUtc = modifiedUtc
            };
        }

        private static readonly string[] SpecialCategoryNames = new[]
        {
            "All Files",
            "New Files",
            "Needs Review"
        };

        /// <summary>
        /// Builds the list in a fixed order: the three special names, then each built-in category
        /// except Other in the current language, then the custom categories. Any name already
        /// present, ignoring case, is skipped, so a custom category spelled like a localized
        /// built-in name appears once.
        /// </summary>
        private void RefreshCategoryNames()
        {
            _categories.Clear();
            _categories.AddRange(SpecialCategoryNames);

            var language = LocalizationManager.Instance.CurrentLanguage;
            foreach (var category in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
            {
                var localizedName = category.FolderName(language);
                if (!_categories.Contains(localizedName, StringComparer.OrdinalIgnoreCase))
                    _categories.Add(localizedName);
            }

            // Add custom categories from CustomCategoryManager that are not listed yet.
            var manager = CustomCategoryManager.Load();
            foreach (var custom in manager.CustomCategories)
            {
                if (!_categories.Contains(custom, StringComparer.OrdinalIgnoreCase))
                    _categories.Add(custom);
            }
        }
    }

    /// <summary>
    /// The records read from disk by RefetchFromDisk, waiting to be committed.
    /// </summary>
    public record FileSystemSnapshot(IReadOnlyList<PDFFileModel> Files);
}
