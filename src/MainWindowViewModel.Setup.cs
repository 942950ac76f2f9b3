/*
 * Main-window view model: it holds the collections and bindable state the UI reads, and hands
 * library, scanning and AI work to the services the constructor receives. Renaming and deleting a
 * subcategory both find the owning category in the same way. Custom categories are checked first,
 * then the built-in ones. Each then changes the folder on disk and the category metadata, and
 * finishes by refreshing the tree, the names and the files. A background loop extracts PDF text
 * into a content index, serialized by a lock, and refreshes the file list on the UI thread when a
 * search is active. Any localization change re-raises every property, and RenameLocalizedFolders
 * moves built-in category folders to the target language's names.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    private readonly HashSet<CategoryNode> _categoryTreeHooked = [];
    private readonly AddedDateStore _addedDateStore = new();
    private readonly NeedsReviewStore _needsReviewStore = new();
    private readonly HashSet<string> _existingHashes = [];
    private readonly PageCountStore _pageCountStore = new();
    private readonly PdfTextExtractorService _textExtractor = new(null);
    /// <summary>
    /// The indexer treats a null or empty GetText result for a path as not yet indexed, so such
    /// files are extracted again on the next indexing run.
    /// </summary>
    private readonly PdfContentIndex _contentIndex = new();
    /// <summary>
    /// Every ExtractSearchableText call that takes this lock runs one at a time, even when several
    /// background runs overlap.
    /// </summary>
    private readonly object _textExtractionLock = new();

    public ObservableCollection<string> CategoryNames { get; } = [];
    public ObservableCollection<CategoryNavItem> CategoryItems { get; } = [];
    public ObservableCollection<CategoryNode> CategoryTree { get; } = [];
    public ObservableCollection<PDFFileModel> Files { get; } = [];

    [ObservableProperty] private string? _currentScanPath = string.Empty;
    [ObservableProperty] private string _libraryPath = "Не выбрана";
    [ObservableProperty] private string _scanRoot = string.Empty;
    [ObservableProperty] private string _destinationPath = "Не выбрана";
    [ObservableProperty] private string _selectedCategory = "All Files";
    [ObservableProperty] private string _statusMessage = string.Empty;
    [ObservableProperty] private string _searchQuery = string.Empty;
    [ObservableProperty] private string _activeAIProvider = "None";
    [ObservableProperty] private string _selectedAIConfig = string.Empty;
    [ObservableProperty] private string _openAIKey = string.Empty;
    [ObservableProperty] private string _geminiKey = string.Empty;
    [ObservableProperty] private string _openRouterKey = string.Empty;
    [ObservableProperty] private string _openRouterModel = "meta-llama/llama-3.3-70b-instruct";
    [ObservableProperty] private string _openAIValidationStatus = string.Empty;
    [ObservableProperty] private string _geminiValidationStatus = string.Empty;
    [ObservableProperty] private string _openRouterValidationStatus = string.Empty;
    [ObservableProperty] private bool _isScanAllSelected = true;
    /// <summary>
    /// For these set-valued properties, only assigning a new set raises PropertyChanged; adding to
    /// or removing from the existing set raises nothing.
    /// </summary>
    [ObservableProperty] private HashSet<string> _expandedCategories = [];
    [ObservableProperty] private HashSet<Guid> _selectedFileIds = [];
    [ObservableProperty] private string _folderName = string.Empty;

    public ObservableCollection<string> RootClasses { get; } = [];

    private readonly PreviewCacheService _previewCache = new();
    public ObservableCollection<FileCardViewModel> FileCards { get; } = [];

    public ObservableCollection<CategoryStatItem> AiCategoryStats { get; } = [];
    /// <summary>
    /// Field initializers run before the constructor body sets CurrentLanguage, so this text comes
    /// from whatever language is active at that moment.
    /// </summary>
    [ObservableProperty] private string _analysisMessage = LocalizationManager.Instance.T("aiMsgRead");

    private readonly List<string> _internalDragPaths = [];

    /// <summary>
    /// The subcategory's owner is found by name, ignoring case. Custom categories are searched
    /// first, then every built-in category except Other, which serves as the "not found" marker. If
    /// "Taxes" exists under both a custom category and Finance, only the custom one is removed,
    /// because the built-in search is skipped once a custom owner is found.
    /// </summary>
    [RelayCommand]
    private async Task DeleteSubcategory(string subcategoryName)
    {
        if (string.IsNullOrWhiteSpace(subcategoryName)) return;

        var categoryManager = CategoryManager;
        string? parentCustomCategory = null;
        var builtInCategory = PDFCategory.Other;

        // The loop enumerates a snapshot of CustomCategories rather than the live collection.
        foreach (var customCategory in categoryManager.CustomCategories.ToList())
        {
            if (categoryManager.GetCustomSubcategories(customCategory).Any(sub =>
                    string.Equals(sub, subcategoryName, StringComparison.OrdinalIgnoreCase)))
            {
                parentCustomCategory = customCategory;
                break;
            }
        }

        if (parentCustomCategory == null)
        {
            // Other is left out because it stands for "no built-in owner"; a match there could not
            // be told apart from no match.
            foreach (var category in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
            {
                if (categoryManager.GetBuiltInCustomSubcategories(category).Any(sub =>
                        string.Equals(sub, subcategoryName, StringComparison.OrdinalIgnoreCase)))
                {
                    builtInCategory = category;
                    break;
                }
            }
        }

        // A name that is found in neither place is reported as a system subcategory, and nothing
        // is changed.
        if (parentCustomCategory == null && builtInCategory == PDFCategory.Other)
        {
            StatusMessage = LocalizationManager.Instance.T("cannotDeleteSystemSubcategory");
            return;
        }

        var libraryRoot = ResolveLibraryRoot();
        if (builtInCategory != PDFCategory.Other)
        {
            // The metadata is removed before the folder. When RemoveBuiltInCustomSubcategory
            // returns false, the folder on disk is left as it is.
            if (!categoryManager.RemoveBuiltInCustomSubcategory(builtInCategory, subcategoryName))
            {
                StatusMessage = LocalizationManager.Instance.T("cannotDeleteSystemSubcategory");
                return;
            }

            if (!string.IsNullOrWhiteSpace(libraryRoot))
            {
                // The folder path is library root / the category's FolderName / the subcategory
                // name. It is deleted only when a library root is set and the folder exists, so
                // the metadata can be removed even without a folder.
                var path = Path.Combine(libraryRoot, builtInCategory.FolderName(), subcategoryName);
                if (Directory.Exists(path))
                    FileOperationsService.DeleteToRecycleBin(path);
            }
        }
        else if (parentCustomCategory != null && categoryManager.RemoveCustomSubcategory(subcategoryName, parentCustomCategory))
        {
            if (!string.IsNullOrWhiteSpace(libraryRoot))
            {
                var path = Path.Combine(libraryRoot, parentCustomCategory, subcategoryName);
                if (Directory.Exists(path))
                    FileOperationsService.DeleteToRecycleBin(path);
            }
        }
        else
        {
            StatusMessage = LocalizationManager.Instance.T("cannotDeleteSystemSubcategory");
            return;
        }

        // The tree, the names and the file list are refreshed only after both the metadata and the
        // folder have changed. The library is reloaded first, so the recycled folder's files leave
        // the list.
        await _pdfLibraryService.LoadLibraryAsync();
        RefreshCategoryTree();
        RefreshCategoryNames();
        RefreshFiles();
        StatusMessage = LocalizationManager.Instance.T("subcategoryDeleted", subcategoryName);
    }

    /// <summary>
    /// Returns silently when there is no classic desktop lifetime or main window to own the dialog.
    /// A blank result, or a name equal to the old one apart from case, does nothing. So "Taxes" to
    /// "taxes" is a no-op, while " Tax " is trimmed to "Tax" and goes ahead.
    /// </summary>
    [RelayCommand]
    private async Task RenameSubcategoryAsync(string subcategoryName)
    {
        if (string.IsNullOrWhiteSpace(subcategoryName)) return;
        var window = (Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;

        var dialog = new PDFOrganizerWindows.Dialogs.InputDialog(LocalizedRename, LocalizedRename, "", subcategoryName, LocalizedSave, LocalizedCancel);
        var newName = await dialog.ShowDialogAsync(window);
        if (string.IsNullOrWhiteSpace(newName) || string.Equals(newName.Trim(), subcategoryName, StringComparison.OrdinalIgnoreCase)) return;

        newName = newName.Trim();
        var categoryManager = CategoryManager;
        string? parentCustomCategory = null;
        var builtInCategory = PDFCategory.Other;

        // The owner lookup is the same as in DeleteSubcategory: custom categories first, then
        // built-ins except Other.
        foreach (var customCategory in categoryManager.CustomCategories.ToList())
        {
            if (categoryManager.GetCustomSubcategories(customCategory).Any(sub =>
                    string.Equals(sub, subcategoryName, StringComparison.OrdinalIgnoreCase)))
            {
                parentCustomCategory = customCategory;
                break;
            }
        }

        if (parentCustomCategory == null)
        {
            foreach (var category in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
            {
                if (categoryManager.GetBuiltInCustomSubcategories(category).Any(sub =>
                        string.Equals(sub, subcategoryName, StringComparison.OrdinalIgnoreCase)))
                {
                    builtInCategory = category;
                    break;
                }
            }
        }

        if (parentCustomCategory == null && builtInCategory == PDFCategory.Other)
        {
            StatusMessage = LocalizationManager.Instance.T("cannotRenameSystemSubcategory");
            return;
        }

        // A new name is checked only against the built-in category's own predefined subcategories,
        // through MatchesFolder. Custom parents get no such check here.
        if (builtInCategory != PDFCategory.Other &&
            builtInCategory.Subcategories().Any(sub => sub.MatchesFolder(newName)))
        {
            StatusMessage = LocalizationManager.Instance.T("subcategoryExists");
            return;
        }

        // The folder is renamed before the metadata. If RenameDirectory throws, the error is shown
        // and the metadata keeps the old name. With no library root set, only the metadata is
        // renamed.
        var libraryRoot = ResolveLibraryRoot();
        if (!string.IsNullOrWhiteSpace(libraryRoot))
        {
            try
            {
                var oldPath = builtInCategory != PDFCategory.Other
                    ? Path.Combine(libraryRoot, builtInCategory.FolderName(), subcategoryName)
                    : Path.Combine(libraryRoot, parentCustomCategory!, subcategoryName);
                var newPath = builtInCategory != PDFCategory.Other
                    ? Path.Combine(libraryRoot, builtInCategory.FolderName(), newName)
                    : Path.Combine(libraryRoot, parentCustomCategory!, newName);

                // RenameDirectory fills physicalPairs with the moves it made, and
                // MigratePathStores receives that same list, so both calls must share one list.
                var physicalPairs = new List<(string OldPath, string NewPath)>();
                RenameDirectory(oldPath, newPath, physicalPairs);
                MigratePathStores(physicalPairs);
                RefreshFiles();
            }
            catch (Exception ex)
            {
                StatusMessage = LocalizationManager.Instance.T("errorRenamingSubfolder", ex.Message);
                return;
            }
        }

        // When the metadata rename returns false, there is no tree refresh and no status. Only the
        // RefreshFiles call after the folder move has run.
        var metadataRenamed = builtInCategory != PDFCategory.Other
            ? categoryManager.RenameBuiltInCustomSubcategory(builtInCategory, subcategoryName, newName)
            : parentCustomCategory != null && categoryManager.RenameCustomSubcategory(subcategoryName, newName, parentCustomCategory);

        if (metadataRenamed)
        {
            RefreshCategoryTree();
            RefreshCategoryNames();
            RefreshFiles();
            StatusMessage = LocalizationManager.Instance.T("subcategoryRenamed", newName);
        }
    }

    /// <summary>
    /// The _isContentIndexing flag keeps a second call from starting another loop while one is
    /// running. The work runs on the thread pool over a snapshot of the library's files, in chunks
    /// of 20. For 45 files, the chunks start at 0, 20 and 40, with sizes 20, 20 and 5. Before each
    /// chunk, the loop stops if the flag was cleared or a scan or move is under way.
    /// </summary>
    public void StartContentIndex()
    {
        if (_isContentIndexing) return;
        _isContentIndexing = true;

        Task.Run(async () =>
        {
            try
            {
                var files = _pdfLibraryService.Files.ToList();
                if (files.Count == 0) return;

                const int chunkSize = 20;
                for (int i = 0; i < files.Count; i += chunkSize)
                {
                    if (!_isContentIndexing || ScanState is ScanState.Scanning || IsOrganizing) break;

                    var chunk = files.Skip(i).Take(chunkSize).ToList();
                    int indexedInChunk = 0;

                    foreach (var file in chunk)
                    {
                        // Files that already have indexed text are skipped, so a rerun only
                        // extracts files that are new or still empty.
                        if (string.IsNullOrEmpty(_contentIndex.GetText(file.Path)))
                        {
                            try
                            {
                                string text;
                                lock (_textExtractionLock)
                                {
                                    text = _textExtractor.ExtractSearchableText(file.Path);
                                }

                                // An exception while extracting or storing one file leaves that
                                // file unindexed, and the loop moves on to the next file.
                                _contentIndex.SetText(file.Path, text);
                                if (!string.IsNullOrWhiteSpace(text)) indexedInChunk++;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The list is refreshed only when this chunk produced non-blank text and a
                    // search is active, and RefreshFiles is sent to the UI thread through
                    // Dispatcher.
                    if (indexedInChunk > 0 && !string.IsNullOrWhiteSpace(SearchQuery))
                    {
                        await Dispatcher.UIThread.InvokeAsync(RefreshFiles);
                    }

                    // The short pause between chunks lets the loop yield before the next batch.
                    await Task.Delay(10);
                }
            }
            finally
            {
                // Resetting the flag in finally lets later calls start again, even after the early
                // return on an empty library.
                _isContentIndexing = false;
            }
        });
    }

    public bool ShowAIPanel => ScanState == ScanState.Done && _pdfLibraryService.Files.Count > 0;

    public int AllFilesCount => _pdfLibraryService.Files.Count;
    public int FinanceCount => CountInCategory(PDFCategory.Finance);
    public int LegalCount => CountInCategory(PDFCategory.Legal);
    public int MedicalCount => CountInCategory(PDFCategory.Medical);
    public int EducationCount => CountInCategory(PDFCategory.Education);
    public int PersonalCount => CountInCategory(PDFCategory.Personal);
    public int WorkCount => CountInCategory(PDFCategory.Work);
    public int TravelCount => CountInCategory(PDFCategory.Travel);
    public int TechCount => CountInCategory(PDFCategory.Tech);
    public int InsuranceCount => CountInCategory(PDFCategory.Insurance);

    /// <summary>
    /// This dictionary is replaced as a whole by RecomputeCategoryCounts, never edited in place.
    /// </summary>
    private Dictionary<PDFCategory, int> _categoryCounts = new();

    /// <summary>
    /// A category with no files has no key, so it reads as 0.
    /// </summary>
    private int CountInCategory(PDFCategory category)
    {
        return _categoryCounts.TryGetValue(category, out var count) ? count : 0;
    }

    private void RecomputeCategoryCounts()
    {
        // Only files without a CustomCategoryName are counted. With three Finance files, one of
        // which carries a custom category name, FinanceCount is 2, while AllFilesCount still
        // counts all three.
        _categoryCounts = _pdfLibraryService.Files
            .Where(f => f.CustomCategoryName == null)
            .GroupBy(f => f.Category)
            .ToDictionary(g => g.Key, g => g.Count());
    }

    /// <summary>
    /// The counts are recomputed first, so every notified getter reads fresh values. This runs on
    /// each Files CollectionChanged event, which means a full regroup of the library per change.
    /// </summary>
    private void RaiseCategoryCountsChanged()
    {
        RecomputeCategoryCounts();
        OnPropertyChanged(nameof(AllFilesCount));
        OnPropertyChanged(nameof(FinanceCount));
        OnPropertyChanged(nameof(LegalCount));
        OnPropertyChanged(nameof(MedicalCount));
        OnPropertyChanged(nameof(EducationCount));
        OnPropertyChanged(nameof(PersonalCount));
        OnPropertyChanged(nameof(WorkCount));
        OnPropertyChanged(nameof(TravelCount));
        OnPropertyChanged(nameof(TechCount));
        OnPropertyChanged(nameof(InsuranceCount));
        OnPropertyChanged(nameof(NewFilesCount));
        OnPropertyChanged(nameof(NeedsReviewCount));
        OnPropertyChanged(nameof(ShowNeedsReviewNav));
        OnPropertyChanged(nameof(NavAllFilesActive));
        OnPropertyChanged(nameof(NavNewFilesActive));
        OnPropertyChanged(nameof(NavNeedsReviewActive));
        RefreshAiStats();
    }

    public string ScanRootDisplay =>
        string.IsNullOrWhiteSpace(ScanRoot)
            ? LocalizationManager.Instance.T("chooseFolderToScan")
            : ScanRoot;

    public bool IsLightTheme => ThemeMode == ThemeMode.Light;

    public string ThemeButtonGlyph => ThemeMode == ThemeMode.Light ? "☀️" : "🌙";

    private void UpdateRootClasses()
    {
        // Clearing first means repeated calls leave at most one "light" class.
        RootClasses.Clear();
        if (ThemeMode == ThemeMode.Light)
            RootClasses.Add("light");
    }

    /// <summary>
    /// Each read calls CustomCategoryManager.Load again. Methods therefore copy it into a local
    /// once and work on that single instance.
    /// </summary>
    private CustomCategoryManager CategoryManager => CustomCategoryManager.Load();

    /// <summary>
    /// SmartOrganizeService gets its own FileScannerService, AiClassifierService and HashService
    /// instances, separate from the ones passed as the other arguments.
    /// </summary>
    public MainWindowViewModel() : this(
        new PdfLibraryService(),
        new AiProviderService(),
        new AiClassifierService(),
        new FileScannerService(),
        new FileOrganizerService(new HashService()),
        new SmartOrganizeService(new FileScannerService(), new AiClassifierService(), new HashService()),
        new HashService(),
        new SettingsStore())
    {
    }

    public MainWindowViewModel(
        IPdfLibraryService pdfLibraryService,
        IAiProviderService aiProviderService,
        IAiClassifierService aiClassifierService,
        IFileScannerService fileScannerService,
        IFileOrganizerService fileOrganizerService,
        ISmartOrganizeService smartOrganizeService,
        IHashService hashService,
        SettingsStore settingsStore)
    {
        _pdfLibraryService = pdfLibraryService;
        _aiProviderService = aiProviderService;
        _aiClassifierService = aiClassifierService;
        _fileScannerService = fileScannerService;
        _fileOrganizerService = fileOrganizerService;
        _smartOrganizeService = smartOrganizeService;
        _hashService = hashService;
        _settingsStore = settingsStore;

        // The saved language is applied before any T() call below, so the status and AI texts come
        // out in that language. Removing the handler before adding it keeps this instance from
        // being attached twice to the shared LocalizationManager.
        LocalizationManager.Instance.CurrentLanguage = _settingsStore.Language;
        LocalizationManager.Instance.PropertyChanged -= LocalizationManager_PropertyChanged;
        LocalizationManager.Instance.PropertyChanged += LocalizationManager_PropertyChanged;

        StatusMessage = LocalizationManager.Instance.T("initialStatus");
        SelectedAIConfig = LocalizationManager.Instance.T("aiProvider");
        OpenAIKey = _settingsStore.OpenAiKey ?? string.Empty;
        GeminiKey = _settingsStore.GeminiKey ?? string.Empty;
        OpenRouterKey = _settingsStore.OpenRouterKey ?? string.Empty;
        OpenRouterModel = _settingsStore.OpenRouterModel;
        ActiveAIProviderEnum = _settingsStore.ActiveProvider;
        ActiveAIProvider = ActiveAIProviderEnum.DisplayName();
        ThemeMode = _settingsStore.Theme;
        StartPeriodicLibraryCheck();

        // The saved library is loaded only when its folder still exists. The load is started
        // without being awaited, and the watcher is configured first.
        if (!string.IsNullOrWhiteSpace(_settingsStore.LibraryPath)
            && Directory.Exists(_settingsStore.LibraryPath))
        {
            LibraryPath = _settingsStore.LibraryPath;
            ConfigureLibraryWatcher();
            _ = LoadSavedLibraryInBackgroundAsync(_settingsStore.LibraryPath);
        }

        // The destination is always reset to the user's Documents folder at startup; the settings
        // are not read for it.
        var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (!string.IsNullOrWhiteSpace(documents))
        {
            DestinationPath = documents;
            _ = _pdfLibraryService.SetDestinationPathAsync(documents);
        }

        // These refreshes run before the background load finishes, and
        // LoadSavedLibraryInBackgroundAsync refreshes again once the library is set.
        SyncCategoriesWithFolder();
        RefreshCategoryNames();
        RefreshCategoryTree();
        RefreshFiles();
        StartBookCheck();
        StartContentIndex();
        // Subscribed last, so changes to Files made during construction do not trigger a count
        // recalculation.
        Files.CollectionChanged += (_, _) => RaiseCategoryCountsChanged();
    }

    private async Task LoadSavedLibraryInBackgroundAsync(string libraryPath)
    {
        try
        {
            // ConfigureAwait(false) means SyncCategoriesWithFolder may run off the UI thread, so
            // every refresh that follows is sent through Dispatcher.
            await _pdfLibraryService.SetLibraryPathAsync(libraryPath).ConfigureAwait(false);
            SyncCategoriesWithFolder();
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // LibraryPath is assigned only when the service's path differs by ordinal
                // comparison, which avoids a redundant change notification.
                if (!string.Equals(_pdfLibraryService.LibraryPath, LibraryPath, StringComparison.Ordinal))
                    LibraryPath = _pdfLibraryService.LibraryPath;
                RefreshCategoryNames();
                RefreshCategoryTree();
                RefreshFiles();
                RaiseCategoryCountsChanged();
                StartBookCheck();
                StartContentIndex();
            });
        }
        catch (Exception ex)
        {
            // A library that fails to load says so in the status bar instead of staying empty.
            Dispatcher.UIThread.Post(() => StatusMessage = LocalizationManager.Instance.T("errorScanning", ex.Message));
        }
    }

    private void LocalizationManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // An empty property name tells bindings that every property changed, so each localized
        // getter is read again. This handler runs for any property change on LocalizationManager.
        OnPropertyChanged(string.Empty);
        RefreshCategoryNames();
        RefreshCategoryTree();
        RefreshFiles();
        RaiseCategoryCountsChanged();
    }

    /// <summary>
    /// Does nothing without an existing library folder or when both languages are equal; from is
    /// used only in that check. For each built-in category except Other, the target name is
    /// FolderName(to), so the list order must match the AppLanguage numeric values. If
    /// to is 1, the second name is used. Subfolders are searched inside the renamed category
    /// folder.
    /// </summary>
    public void RenameLocalizedFolders(AppLanguage from, AppLanguage to)
    {
        if (string.IsNullOrWhiteSpace(LibraryPath) || !Directory.Exists(LibraryPath) || from == to)
            return;

        var physicalPairs = new List<(string OldPath, string NewPath)>();
        foreach (var category in Enum.GetValues<PDFCategory>())
        {
            if (category == PDFCategory.Other) continue;

            var targetFolderName = category.FolderName(to);
            var folderPath = FindLocalizedFolder(LibraryPath, category, targetFolderName);
            if (folderPath is null) continue;

            var newPath = Path.Combine(LibraryPath, targetFolderName);
            RenameDirectory(folderPath, newPath, physicalPairs);

            foreach (var sub in category.Subcategories())
            {
                var targetSubName = sub.FolderName(to);
                var subPath = FindLocalizedSubfolder(newPath, sub, targetSubName);
                if (subPath is null) continue;

                RenameDirectory(subPath, Path.Combine(newPath, targetSubName), physicalPairs);
            }
        }

        // The stored paths are migrated once, after all category and subfolder moves are
        // collected.
        MigratePathStores(physicalPairs);

        _settingsStore.LibraryPath = LibraryPath;
        // The library is reset to the same path without awaiting, and the refreshes below run
        // right away.
        _ = _pdfLibraryService.SetLibraryPathAsync(LibraryPath);
        RefreshCategoryNames();
        RefreshCategoryTree();
        RefreshFiles();
        RaiseCategoryCountsChanged();
        ShowToast(LocalizationManager.Instance.T("renamedFolders"));
    }

    /// <summary>
    /// Names are tried in AllFolderNames order, and the target name is skipped, ignoring case. The
    /// first folder that exists is returned. When folders exist under two other languages' names,
    /// only the earlier one is found, and null means nothing needs renaming.
    /// </summary>
    private string? FindLocalizedFolder(string libraryRoot, PDFCategory category, string targetName)
    {
        foreach (var name in category.AllFolderNames())
        {
            if (string.Equals(name, targetName, StringComparison.OrdinalIgnoreCase)) continue;

            var path = Path.Combine(libraryRoot, name);
            if (Directory.Exists(path)) return path;
        }

        return null;
    }
}
