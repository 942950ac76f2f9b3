/*
 * Filters, searches and sorts the library's file list for the main window, and keeps its
 * categories in step with the library folders on disk. When the window is activated, it syncs
 * categories with the folders, reloads the library, refreshes the lists, and starts the background
 * book check and content indexing on the UI thread. The book check reads page counts from a cache
 * or from the PDFs, and moves any file over 30 pages to Tech with no subcategory. Review flags are
 * written back to their store per file, and each interface text is looked up by key on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Platform.Storage;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// Picks one base set by precedence: needs-review wins, then new files, then a custom category
    /// (optionally narrowed by subcategory), then built-in subcategory, then built-in category,
    /// then "All Files". Any other selection keeps only files without a custom category. The result
    /// is a deferred LINQ query, so each enumeration reruns the filter, the content lookups and any
    /// disk reads for sizes or dates.
    /// </summary>
    private IEnumerable<PDFFileModel> FilterFiles()
    {
        IEnumerable<PDFFileModel> q;
        if (ShowNeedsReviewFilter)
            q = _pdfLibraryService.Files.Where(f => f.NeedsReview && f.IsAnalyzed);
        else if (ShowNewFilesFilter)
            q = _pdfLibraryService.Files.Where(f => f.IsNew);
        else if (SelectedCustomCategory != null)
            q = _pdfLibraryService.Files.Where(f =>
                string.Equals(f.CustomCategoryName, SelectedCustomCategory, StringComparison.OrdinalIgnoreCase) &&
                (SelectedSubcategoryName == null || string.Equals(f.SubcategoryName, SelectedSubcategoryName, StringComparison.OrdinalIgnoreCase)));
        else if (SelectedSubcategoryName != null && SelectedCategoryEnum != null)
            q = _pdfLibraryService.Files.Where(f =>
                (SelectedSubcategory != null ? f.Subcategory == SelectedSubcategory
                    : string.Equals(f.SubcategoryName, SelectedSubcategoryName, StringComparison.OrdinalIgnoreCase)) &&
                f.Category == SelectedCategoryEnum && f.CustomCategoryName == null);
        else if (SelectedCategoryEnum != null)
            q = _pdfLibraryService.Files.Where(f => f.Category == SelectedCategoryEnum && f.CustomCategoryName == null);
        else if (SelectedCategory == "All Files")
            q = _pdfLibraryService.Files;
        else
            q = _pdfLibraryService.Files.Where(f => f.CustomCategoryName == null);

        // A blank or whitespace-only query skips the search step entirely, so every file of the
        // base set passes.
        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            var query = SearchQuery.Trim();
            q = q.Where(f => MatchesSearchQuery(f, query));
        }

        // A negative SizeBytes or a MinValue FileModifiedUtc means the value is unknown, so the
        // key is read from disk for that file instead. Unknown options fall back to name
        // ascending.
        q = SortOption switch
        {
            SortOption.NameAsc => q.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase),
            SortOption.NameDesc => q.OrderByDescending(f => f.Name, StringComparer.OrdinalIgnoreCase),
            SortOption.SizeAsc => q.OrderBy(f => f.SizeBytes >= 0 ? f.SizeBytes : GetFileSize(f.Path)),
            SortOption.SizeDesc => q.OrderByDescending(f => f.SizeBytes >= 0 ? f.SizeBytes : GetFileSize(f.Path)),
            SortOption.DateAsc => q.OrderBy(f => f.FileModifiedUtc != DateTime.MinValue ? f.FileModifiedUtc : GetFileDate(f.Path)),
            SortOption.DateDesc => q.OrderByDescending(f => f.FileModifiedUtc != DateTime.MinValue ? f.FileModifiedUtc : GetFileDate(f.Path)),
            _ => q.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
        };

        return q;
    }

    private static long GetFileSize(string path)
    {
        // Any failure, such as a missing file, yields 0, so unreadable files sort first by size
        // ascending.
        try { return new FileInfo(path).Length; }
        catch { return 0; }
    }

    private static DateTime GetFileDate(string path)
    {
        // Read in UTC like the stored FileModifiedUtc values it sorts among. A failure yields
        // DateTime.MinValue, which puts the file at the oldest end of a date sort.
        try { return File.GetLastWriteTimeUtc(path); }
        catch { return DateTime.MinValue; }
    }

    /// <summary>
    /// Checks the file name first and only then the content index text, so a query such as "report"
    /// matches "Report.pdf" without touching the index. A file with no indexed text can only match
    /// by name.
    /// </summary>
    private bool MatchesSearchQuery(PDFFileModel file, string query)
    {
        if (file.Name.Contains(query, StringComparison.OrdinalIgnoreCase))
            return true;

        var text = _contentIndex.GetText(file.Path);
        return !string.IsNullOrEmpty(text) && text.Contains(query, StringComparison.OrdinalIgnoreCase);
    }

    public void OnWindowActivated()
    {
        // Skips the reload while a scan or classification is running, or when the library path is
        // blank or no longer exists on disk.
        if (ScanState is ScanState.Scanning or ScanState.Analyzing
            || string.IsNullOrWhiteSpace(_pdfLibraryService.LibraryPath)
            || !Directory.Exists(_pdfLibraryService.LibraryPath))
            return;

        _ = Task.Run(async () =>
        {
            try
            {
                // The whole reload runs on the UI thread, because it replaces collections the
                // views are bound to. The state is checked again there, because a scan may have
                // started between the first check and this dispatch.
                await Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    if (ScanState is ScanState.Scanning or ScanState.Analyzing)
                        return;

                    // Folders are synced before the library loads, so the refreshed category names
                    // and tree reflect the folders now on disk.
                    SyncCategoriesWithFolder();

                    await _pdfLibraryService.LoadLibraryAsync();
                    RefreshCategoryNames();
                    RefreshCategoryTree();
                    RefreshFiles();
                    RaiseCategoryCountsChanged();
                    // Both background jobs start after the refresh, so they work on the reloaded
                    // file list.
                    StartBookCheck();
                    StartContentIndex();
                });
            }
            catch { }
        });
    }

    /// <summary>
    /// _isBookCheckRunning guards against starting a second check while one is active. The finally
    /// block clears it on every exit, including exceptions and early loop ends.
    /// </summary>
    public void StartBookCheck()
    {
        if (_isBookCheckRunning) return;

        _isBookCheckRunning = true;

        _ = Task.Run(async () =>
        {
            try
            {
                // Files in custom categories are never considered. The list is a snapshot, so
                // files loaded later wait for the next run.
                var files = _pdfLibraryService.Files
                    .Where(f => f.CustomCategoryName == null)
                    .ToList();

                var pending = new List<(PDFFileModel file, int pageCount)>();

                // Works in batches of 20 and stops between batches when the flag is cleared or a
                // scan or classification begins.
                for (int i = 0; i < files.Count && _isBookCheckRunning && ScanState is not (ScanState.Scanning or ScanState.Analyzing); i += 20)
                {
                    var batch = files.Skip(i).Take(20).ToList();

                    foreach (var file in batch)
                    {
                        var cached = _pageCountStore.GetPageCount(file.Path);
                        if (cached.HasValue)
                        {
                            // A cached count over 30 queues the file unless it is already Tech
                            // with subcategory None. For example, a 45-page file already in
                            // Tech/None is skipped, but the same file in another category is moved.
                            if (cached.Value > AiClassifierService.BookPageCount && (file.Category != PDFCategory.Tech || file.Subcategory != PDFSubcategory.None))
                                pending.Add((file, cached.Value));
                            // A cached file is never reopened, even when it is not queued.
                            continue;
                        }

                        try
                        {
                            // Extraction runs on a worker under _textExtractionLock, so it never
                            // overlaps other code that takes the same lock.
                            var zones = await Task.Run(() =>
                            {
                                lock (_textExtractionLock)
                                    return _textExtractor.ExtractZones(file.Path);
                            });

                            var pageCount = zones.PageCount;

                            // Only positive counts are cached, so a file that yields 0 pages is
                            // read again on the next run. Any extraction exception leaves that
                            // file unchanged.
                            if (pageCount > 0)
                            {
                                _pageCountStore.SetPageCount(file.Path, pageCount);

                                if (pageCount > AiClassifierService.BookPageCount)
                                    pending.Add((file, pageCount));
                            }
                        }
                        catch { }
                    }

                    if (pending.Count > 0)
                    {
                        // A copy is handed to the UI thread, so clearing pending afterwards cannot
                        // change the list being applied.
                        var batchPending = pending.ToList();
                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            var updated = _pdfLibraryService.Files
                                .Select(f =>
                                {
                                    // A file with no match gets the default tuple (null, 0), and
                                    // the null check returns that file unchanged.
                                    var match = batchPending.FirstOrDefault(r => r.file.Id == f.Id);
                                    if (match.file == null || match.pageCount == 0) return f;

                                    // Each change makes a new record with with, so the whole file
                                    // list is rebuilt and replaced through SetFiles, never edited
                                    // in place.
                                    return f with
                                    {
                                        Category = PDFCategory.Tech,
                                        Subcategory = PDFSubcategory.None,
                                        SubcategoryName = null,
                                        PageCount = match.pageCount
                                    };
                                })
                                .ToList();

                            _pdfLibraryService.SetFiles(updated);
                            RefreshCategoryNames();
                            RefreshCategoryTree();
                            RefreshFiles();
                            RaiseCategoryCountsChanged();
                        });
                        pending.Clear();
                    }

                    // The short pause between batches leaves room for other queued work.
                    await Task.Delay(10);
                }
            }
            finally
            {
                _isBookCheckRunning = false;
            }
        });
    }

    /// <summary>
    /// Built-in categories are shown or hidden by whether any of their folder names exists under
    /// the root. Unknown root folders become custom categories, and custom categories with no
    /// folder are removed. All changes are persisted once by Save at the end.
    /// </summary>
    public void SyncCategoriesWithFolder()
    {
        var root = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(root) || !Directory.Exists(root)) return;

        var cm = CategoryManager;

        var diskFolders = Directory.EnumerateDirectories(root)
            .Select(Path.GetFileName)
            .Where(n => n != null)
            .Select(n => n!)
            .ToList();

        foreach (var cat in Enum.GetValues<PDFCategory>())
        {
            // Other is never hidden by this sync. Its folder names are also left out of the system
            // set, so a root folder with one of those names is treated as a custom category.
            if (cat == PDFCategory.Other) continue;

            // Folder names match case-insensitively, so "tech" and "TECH" count as the same
            // folder.
            var catFolder = diskFolders.FirstOrDefault(f =>
                cat.AllFolderNames().Any(n => string.Equals(n, f, StringComparison.OrdinalIgnoreCase)));

            if (catFolder == null)
            {
                cm.HideBuiltInCategory(cat.ToString());
            }
            else
            {
                cm.UnhideBuiltInCategory(cat.ToString());

                var catPath = Path.Combine(root, catFolder);
                var subFolders = Directory.Exists(catPath)
                    ? Directory.EnumerateDirectories(catPath).Select(Path.GetFileName).ToList()
                    : new List<string>();

                // A built-in subcategory is shown only when a folder named after it (its enum name
                // or a folder name in any language, ignoring case) exists inside the category folder.
                foreach (var sub in cat.Subcategories())
                {
                    var subFolder = subFolders.FirstOrDefault(n => sub.MatchesFolder(n!));

                    if (subFolder == null)
                        cm.HideBuiltInSubcategory(sub.ToString(), cat.ToString());
                    else
                        cm.UnhideBuiltInSubcategory(sub.ToString(), cat.ToString());
                }

                // This set holds the enum names and every alternate folder name of the
                // subcategories. Any other subfolder, for example "Drafts", is treated as a user
                // subcategory.
                var systemSubNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var s in cat.Subcategories())
                {
                    systemSubNames.UnionWith(s.AllFolderNames());
                    systemSubNames.Add(s.ToString());
                }

                var userSubs = subFolders
                    .Where(n => !systemSubNames.Contains(n!))
                    .Select(n => n!)
                    .ToList();

                foreach (var name in userSubs)
                    cm.AddBuiltInCustomSubcategory(cat, name);

                // Iterates over a copy, because removing entries while enumerating the live
                // collection would fail. A registered user subcategory whose folder is gone is
                // unregistered here.
                foreach (var registered in cm.GetBuiltInCustomSubcategories(cat).ToList())
                {
                    if (userSubs.All(n => n != registered))
                        cm.RemoveBuiltInCustomSubcategory(cat, registered);
                }
            }
        }

        var systemFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var cat in Enum.GetValues<PDFCategory>())
        {
            if (cat == PDFCategory.Other) continue;
            systemFolders.UnionWith(cat.AllFolderNames());
        }

        var foreignFolders = diskFolders.Where(n => !systemFolders.Contains(n)).ToList();
        foreach (var name in foreignFolders)
        {
            // The Contains check ignores case, so a folder differing only in case from an existing
            // custom category adds no duplicate.
            if (!cm.CustomCategories.Contains(name, StringComparer.OrdinalIgnoreCase))
                cm.AddCustomCategory(name);
        }

        // A copy is taken here as well, since RemoveCustomCategory changes CustomCategories during
        // the loop.
        foreach (var custom in cm.CustomCategories.ToList())
        {
            if (!diskFolders.Any(n => string.Equals(n, custom, StringComparison.OrdinalIgnoreCase)))
                cm.RemoveCustomCategory(custom);
        }

        cm.Save();
    }

    private void SaveReviewFlags(IEnumerable<PDFFileModel> files)
    {
        foreach (var f in files)
        {
            // A flagged file stores its reason as lowercase text, or "true" when ReviewReason is
            // null.
            if (f.NeedsReview)
            {
                _needsReviewStore.SetNeedsReview(true,
                    f.ReviewReason?.ToString().ToLowerInvariant() ?? "true", f.Path);
            }
            else if (_needsReviewStore.NeedsReview(f.Path))
            {
                _needsReviewStore.RemoveNeedsReview(f.Path);
            }
        }
    }

    /// <summary>
    /// Each getter calls T on every read and caches nothing, so a binding that reads it again gets
    /// the text for the current language.
    /// </summary>
    public string LocalizedNavigation => LocalizationManager.Instance.T("navigation");
    public string LocalizedAllFiles => LocalizationManager.Instance.T("allFiles");
    public string LocalizedNewFiles => LocalizationManager.Instance.T("newFiles");
    public string LocalizedNeedsReview => LocalizationManager.Instance.T("needsReview");
    public string LocalizedAddCategory => LocalizationManager.Instance.T("addCategory");
    public string LocalizedLibraryPath => LocalizationManager.Instance.T("libraryPath");
    public string LocalizedScan => LocalizationManager.Instance.T("scan");
    public string LocalizedSmartScan => LocalizationManager.Instance.T("smartScan");
    public string LocalizedSettings => LocalizationManager.Instance.T("settings");
    public string LocalizedSearchPlaceholder => LocalizationManager.Instance.T("searchPlaceholder");
    public string LocalizedDelete => LocalizationManager.Instance.T("delete");
    public string LocalizedCancel => LocalizationManager.Instance.T("cancel");
    public string LocalizedOk => LocalizationManager.Instance.T("ok");
    public string LocalizedSave => LocalizationManager.Instance.T("save");
    public string LocalizedScanRoot => LocalizationManager.Instance.T("scanRoot");
    public string LocalizedChooseFolder => LocalizationManager.Instance.T("chooseFolder");
    public string LocalizedFoundFiles => LocalizationManager.Instance.T("foundFiles");
    public string LocalizedAIProvider => LocalizationManager.Instance.T("aiProvider");
    public string LocalizedClassify => LocalizationManager.Instance.T("classify");
    public string LocalizedSort => LocalizationManager.Instance.T("sort");
    /// <summary>
    /// Some keys differ from the property names, such as sortByName here and aiConnected for
    /// LocalizedConnected. Search for the key string when tracing a text.
    /// </summary>
    public string LocalizedSortName => LocalizationManager.Instance.T("sortByName");
    public string LocalizedSortSize => LocalizationManager.Instance.T("sortBySize");
    public string LocalizedSortDate => LocalizationManager.Instance.T("sortByDate");
    public string LocalizedOpen => LocalizationManager.Instance.T("open");
    public string LocalizedShowInExplorer => LocalizationManager.Instance.T("showInExplorer");
    public string LocalizedMarkAsReviewed => LocalizationManager.Instance.T("markAsReviewed");
    public string LocalizedDeleteSelected => LocalizationManager.Instance.T("deleteSelected");
    public string LocalizedNoFiles => LocalizationManager.Instance.T("noFiles");
    public string LocalizedEmptyState => LocalizationManager.Instance.T("emptyState");
    public string LocalizedAuthor => LocalizationManager.Instance.T("author");
    public string LocalizedAbout => LocalizationManager.Instance.T("about");
    public string LocalizedHelp => LocalizationManager.Instance.T("help");
    public string LocalizedDonate => LocalizationManager.Instance.T("donate");
    public string LocalizedDescription => LocalizationManager.Instance.T("description");
    public string LocalizedLibraryFolder => LocalizationManager.Instance.T("libraryFolder");
    public string LocalizedAPIKey => LocalizationManager.Instance.T("apiKey");
    public string LocalizedModel => LocalizationManager.Instance.T("model");
    public string LocalizedTest => LocalizationManager.Instance.T("test");
    public string LocalizedChecking => LocalizationManager.Instance.T("checking");
    public string LocalizedKeyValid => LocalizationManager.Instance.T("keyValid");
    public string LocalizedInvalidFormat => LocalizationManager.Instance.T("invalidFormat");
    public string LocalizedKeyInvalid => LocalizationManager.Instance.T("keyInvalid");
    public string LocalizedNoAccess => LocalizationManager.Instance.T("noAccess");
    public string LocalizedRateLimited => LocalizationManager.Instance.T("rateLimited");
    public string LocalizedNetworkError => LocalizationManager.Instance.T("networkError");
    public string LocalizedConnected => LocalizationManager.Instance.T("aiConnected");
    public string LocalizedSelectScanRootFirst => LocalizationManager.Instance.T("selectScanRootFirst");
    public string LocalizedSelectDestinationFirst => LocalizationManager.Instance.T("selectDestinationFirst");
    public string LocalizedScanComplete => LocalizationManager.Instance.T("scanComplete");
    public string LocalizedClassificationComplete => LocalizationManager.Instance.T("classificationComplete");
    public string LocalizedToastDeleted => LocalizationManager.Instance.T("toastDeleted");
    public string LocalizedToastMoved => LocalizationManager.Instance.T("toastMoved");
    public string LocalizedFileAlreadyIn => LocalizationManager.Instance.T("fileAlreadyIn");
    public string LocalizedEnterName => LocalizationManager.Instance.T("enterName");
    public string LocalizedRename => LocalizationManager.Instance.T("rename");
}
