/*
 * Drives the main window: its commands find PDFs under a chosen root, classify them with the AI
 * classifier, optionally copy them into a "MyPDF" library under the destination, and then rebuild
 * the category navigation. The current file list lives in _pdfLibraryService. Every command
 * replaces that list with SetFiles and then calls RefreshCategoryNames, RefreshCategoryTree,
 * RefreshFiles and StartContentIndex, in that order. ScanState moves from Scanning to Analyzing to
 * Done, and a failed scan returns it to Idle. Errors the classifier records while calling an
 * online provider reach the user through AiFallbackStatus.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    private bool _isContentIndexing;
    private readonly IPdfLibraryService _pdfLibraryService;
    private readonly IAiProviderService _aiProviderService;
    private readonly IAiClassifierService _aiClassifierService;
    private readonly IFileScannerService _fileScannerService;
    private readonly IFileOrganizerService _fileOrganizerService;
    private readonly ISmartOrganizeService _smartOrganizeService;
    private readonly IHashService _hashService;
    private readonly SettingsStore _settingsStore;
    /// <summary>
    /// Watches the library folder; ConfigureLibraryWatcher sets it up again each time a scan
    /// organizes files into a library root.
    /// </summary>
    private FileSystemWatcher? _libraryWatcher;
    private CancellationTokenSource? _watcherRefreshCts;
    private CancellationTokenSource? _periodicCheckCts;
    private bool _isPeriodicCheckRunning;
    private bool _isBookCheckRunning;

    [ObservableProperty]
    private ScanState _scanState;

    [ObservableProperty]
    private double _scanProgress;

    [ObservableProperty]
    private int _analyzeProgress;

    [ObservableProperty]
    private bool _isOrganizing;

    [ObservableProperty]
    private double _toastOpacity;

    [ObservableProperty]
    private double _scanOverlayOpacity;

    [ObservableProperty]
    private double _analysisOverlayOpacity;

    [ObservableProperty]
    private double _organizeOverlayOpacity;

    /// <summary>
    /// The whole tuple is replaced on each organizer callback, so one change notification carries
    /// both the done and total numbers.
    /// </summary>
    [ObservableProperty]
    private (int Done, int Total) _organizeProgress;

    [ObservableProperty]
    private string _toastMessage;

    [ObservableProperty]
    private AIProvider _activeAIProviderEnum;

    [ObservableProperty]
    private bool _isOpenAIValidated;

    [ObservableProperty]
    private bool _isGeminiValidated;

    [ObservableProperty]
    private bool _isOpenRouterValidated;

    [ObservableProperty]
    private bool _showNewFilesFilter;

    [ObservableProperty]
    private bool _showNeedsReviewFilter;

    [ObservableProperty]
    private bool _isScanFixedSelected;

    [ObservableProperty]
    private bool _isScanRemovableSelected;

    [ObservableProperty]
    private PDFCategory? _selectedCategoryEnum;

    [ObservableProperty]
    private PDFSubcategory? _selectedSubcategory;

    [ObservableProperty]
    private string? _selectedSubcategoryName;

    [ObservableProperty]
    private string? _selectedCustomCategory;

    [ObservableProperty]
    private SortOption _sortOption;

    [ObservableProperty]
    private ThemeMode _themeMode;
    private int _toastGeneration;

    [ObservableProperty]
    private int _foundCount;

    [ObservableProperty]
    private int _analysisTotal;

    private const string ConnectedColor = "#4ADE80";
    private const string MissingKeyColor = "#F59E0B";
    private const string NeutralColor = "#9CA3AF";

    [RelayCommand]
    private async Task ScanLibraryAsync()
    {
        // A blank root, or the placeholder text stored when nothing is chosen, stops the scan
        // before any state changes.
        if (string.IsNullOrWhiteSpace(ScanRoot) || ScanRoot == "Не выбрана")
        {
            StatusMessage = LocalizationManager.Instance.T("selectScanRootFirst");
            return;
        }

        // Progress, path and count are reset so the UI does not show numbers left over from an
        // earlier scan.
        ScanState = ScanState.Scanning;
        ScanProgress = 0.0;
        CurrentScanPath = string.Empty;
        FoundCount = 0;

        try
        {
            // The callback gets the folder being read and the files found so far. Each call
            // replaces the library contents and refreshes the view, so files appear while the scan
            // is still running.
            var scanned = await _fileScannerService.ScanAsync(
                ScanRoot,
                (path, files) =>
                {
                    CurrentScanPath = path;
                    ScanProgress = files.Count;
                    FoundCount = files.Count;
                    _pdfLibraryService.SetFiles(files);
                    RefreshFiles();
                });

            // AnalysisTotal is set before classification so AnalyzeProgress can be shown against
            // the number of scanned files.
            ScanState = ScanState.Analyzing;
            AnalyzeProgress = 0;
            AnalysisTotal = scanned.Count;
            var classified = await _aiClassifierService.ClassifyAsync(
                scanned,
                ActiveAIProviderEnum,
                OpenAIKey,
                GeminiKey,
                OpenRouterKey,
                OpenRouterModel,
                progress => AnalyzeProgress = progress);

            // Files are copied only when a destination has been chosen; otherwise the classified
            // list is shown where the files already are.
            if (!string.IsNullOrWhiteSpace(DestinationPath) && DestinationPath != "Не выбрана")
            {
                // The library always sits in a "MyPDF" folder inside the destination, for example
                // D:\Docs becomes D:\Docs\MyPDF.
                var libraryRoot = Path.Combine(DestinationPath, "MyPDF");
                // The shared hash set is cleared and filled from this library, so the organizer
                // compares files against the library's current contents and not against one loaded
                // earlier.
                _existingHashes.Clear();
                foreach (var hash in _hashService.LibraryHashes(libraryRoot))
                {
                    _existingHashes.Add(hash);
                }

                IsOrganizing = true;
                var organized = await _fileOrganizerService.OrganizeAsync(
                    classified,
                    libraryRoot,
                    _existingHashes,
                    (done, total) => OrganizeProgress = (done, total));
                IsOrganizing = false;

                // The new root becomes the library (service, settings and watcher), so later reloads
                // read it instead of the old one; the copies' classified records replace the ones
                // loaded for their paths.
                await ApplyLibraryFolderAsync(libraryRoot);
                var copies = organized.ToDictionary(f => f.Path);
                _pdfLibraryService.SetFiles(_pdfLibraryService.Files.Select(f => copies.GetValueOrDefault(f.Path, f)));
            }
            else
            {
                _pdfLibraryService.SetFiles(classified);
            }

            ScanState = ScanState.Done;
            var baseScanMsg = LocalizationManager.Instance.T("scanComplete", _pdfLibraryService.Files.Count);
            StatusMessage = AiFallbackStatus(baseScanMsg);
            // Review flags are saved after the final list is in place, so they describe the files
            // that are actually shown.
            SaveReviewFlags(_pdfLibraryService.Files);
            RefreshCategoryNames();
            RefreshCategoryTree();
            RefreshFiles();
            StartContentIndex();
        }
        catch (Exception ex)
        {
            // IsOrganizing is cleared here as well, because an exception thrown by OrganizeAsync
            // skips the reset that follows the call.
            IsOrganizing = false;
            ScanState = ScanState.Idle;
            StatusMessage = LocalizationManager.Instance.T("errorScanning", ex.Message);
        }
    }

    [RelayCommand]
    private async Task SmartScanAsync()
    {
        // The input dialog needs the desktop main window as its owner; without a classic desktop
        // lifetime the command returns without doing anything.
        var owner = (Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (owner == null) return;

        // When the system reports no user name, "PDF" is offered as the default.
        var defaultUser = string.IsNullOrWhiteSpace(Environment.UserName) ? "PDF" : Environment.UserName;
        var dialog = new InputDialog(
            LocalizationManager.Instance.T("smartScanTitle"),
            LocalizationManager.Instance.T("smartScanPrompt"),
            defaultUser,
            defaultUser,
            LocalizationManager.Instance.T("start"),
            LocalizationManager.Instance.T("cancel"));

        var userName = await dialog.ShowDialogAsync(owner);
        // A cancelled dialog or a blank name ends the command before any scanning starts.
        if (string.IsNullOrWhiteSpace(userName)) return;

        // The Documents folder is used first and the user profile only if Documents cannot be
        // found; if both are blank the command stops.
        var home = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (string.IsNullOrWhiteSpace(home))
            home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        if (string.IsNullOrWhiteSpace(home))
        {
            StatusMessage = LocalizationManager.Instance.T("documentsFolderNotFound");
            return;
        }

        ScanState = ScanState.Scanning;
        ScanProgress = 0.0;

        try
        {
            // Progress is turned into a fraction from 0 to 1, for example 3 done of 12 gives 0.25.
            // A total of 0 gives 0 and avoids dividing by zero.
            var result = await _smartOrganizeService.RunAsync(
                home,
                userName,
                ActiveAIProviderEnum,
                OpenAIKey,
                GeminiKey,
                OpenRouterKey,
                OpenRouterModel,
                GetSelectedDriveScanScope(),
                s => StatusMessage = s,
                (done, total) => ScanProgress = total > 0 ? (double)done / total : 0);

            // The folder becomes the library as after a scan into a destination: the service,
            // the settings and the watcher move to it, so later reloads read it.
            await ApplyLibraryFolderAsync(result.DestinationFolder);
            _pdfLibraryService.SetFiles(result.Files);
            ScanState = ScanState.Done;
            // When nothing was copied, the message names only the destination folder; otherwise it
            // reports the found and copied counts.
            var smartScanBase = result.CopiedCount == 0
                ? LocalizationManager.Instance.T("smartScanNoFiles", result.DestinationFolder)
                : LocalizationManager.Instance.T("smartScanDone", result.FoundCount, result.CopiedCount, result.DestinationFolder);
            StatusMessage = AiFallbackStatus(smartScanBase);
            RefreshCategoryNames();
            RefreshCategoryTree();
            RefreshFiles();
            StartContentIndex();
        }
        catch (Exception ex)
        {
            ScanState = ScanState.Idle;
            StatusMessage = LocalizationManager.Instance.T("errorSmartScanning", ex.Message);
        }
    }

    [RelayCommand]
    private async Task ClassifyAllAsync()
    {
        // An empty library returns at once and leaves ScanState unchanged.
        if (_pdfLibraryService.Files.Count == 0)
            return;

        ScanState = ScanState.Analyzing;
        AnalyzeProgress = 0;
        AnalysisTotal = _pdfLibraryService.Files.Count;

        try
        {
            // ToList passes a separate list, because SetFiles replaces the library contents once
            // classification ends.
            var classified = await _aiClassifierService.ClassifyAsync(
                _pdfLibraryService.Files.ToList(),
                ActiveAIProviderEnum,
                OpenAIKey,
                GeminiKey,
                OpenRouterKey,
                OpenRouterModel,
                progress => AnalyzeProgress = progress);

            _pdfLibraryService.SetFiles(classified);
            ScanState = ScanState.Done;
            var reclassifyBase = LocalizationManager.Instance.T("classificationComplete", classified.Count);
            StatusMessage = AiFallbackStatus(reclassifyBase);
            SaveReviewFlags(classified);
            RefreshCategoryNames();
            RefreshCategoryTree();
            RefreshFiles();
            StartContentIndex();
        }
        catch (Exception ex)
        {
            // On failure the state goes back to Done, not Idle, and the files loaded before the
            // call stay as they were.
            ScanState = ScanState.Done;
            StatusMessage = LocalizationManager.Instance.T("errorClassification", ex.Message);
        }
    }

    [RelayCommand]
    private async Task AnalyzeSingleFileAsync(PDFFileModel? file)
    {
        if (file == null) return;
        try
        {
            // A one-element array with no progress callback classifies just this file.
            var result = await _aiClassifierService.ClassifyAsync(
                new[] { file },
                ActiveAIProviderEnum, OpenAIKey, GeminiKey, OpenRouterKey, OpenRouterModel,
                null);

            if (result.Count > 0)
            {
                var updated = result[0];
                // Only the entry with the same Id is swapped for the new result, so the order of
                // the other files is kept.
                _pdfLibraryService.SetFiles(
                    _pdfLibraryService.Files.Select(f => f.Id == file.Id ? updated : f));
                // Review flags are saved for this one file only.
                SaveReviewFlags(result);
                RefreshCategoryNames();
                RefreshCategoryTree();
                RefreshFiles();
                StartContentIndex();
                // Unlike the other commands, this one changes the status message only when a
                // fallback error exists; otherwise the previous message stays.
                if (ActiveAIProviderEnum != AIProvider.None
                    && _aiClassifierService.LastAICallErrors.Count > 0)
                {
                    var lastErr = _aiClassifierService.LastAICallErrors.FirstOrDefault();
                    if (lastErr is { } e && !string.IsNullOrWhiteSpace(e))
                        StatusMessage = LocalizationManager.Instance.T(
                            "aiFallbackToLocal",
                            ActiveAIProviderEnum.DisplayName(),
                            e.Trim());
                }
            }
        }
        catch (Exception ex)
        {
            StatusMessage = LocalizationManager.Instance.T("errorAnalysis", ex.Message);
        }
    }

    [RelayCommand]
    private Task BookCheckAsync()
    {
        // Both jobs are only started here. The command returns a completed task at once, so it
        // does not wait for them to finish.
        StartBookCheck();
        StartContentIndex();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns the base message unchanged for the Local provider or when there is no non-blank
    /// error. Otherwise it logs the first error and returns the fallback text with the provider
    /// name and the trimmed error. For example, the error "  timeout " produces the fallback
    /// message ending in "timeout".
    /// </summary>
    private string AiFallbackStatus(string baseMessage)
    {
        if (ActiveAIProviderEnum == AIProvider.None)
            return baseMessage;

        var errs = _aiClassifierService.LastAICallErrors;
        if (errs.Count == 0)
            return baseMessage;

        var first = errs.FirstOrDefault();
        if (first is not { } raw)
            return baseMessage;

        var e = raw.Trim();
        if (e.Length == 0)
            return baseMessage;

        AppLogger.Warn("AI.Fallback", e);
        return LocalizationManager.Instance.T(
            "aiFallbackToLocal",
            ActiveAIProviderEnum.DisplayName(),
            e);
    }

    /// <summary>
    /// Counts are recomputed before the items are built, because CountFilesInCategoryNode reads the
    /// cached _categoryCounts.
    /// </summary>
    private void RefreshCategoryNames()
    {
        CategoryNames.Clear();
        foreach (var name in _pdfLibraryService.CategoryNames)
            CategoryNames.Add(name);

        RecomputeCategoryCounts();

        CategoryItems.Clear();
        var allCount = _pdfLibraryService.Files.Count;
        var newCount = CountFilesIn("New Files");
        var reviewCount = CountFilesIn("Needs Review");
        // The three fixed entries always come first, in this order, each marked active if it
        // matches the current selection.
        foreach (var navItem in new[]
        {
            new CategoryNavItem("All Files", allCount, false, ""),
            new CategoryNavItem("New Files", newCount, false, ""),
            new CategoryNavItem("Needs Review", reviewCount, false, "")
        })
        {
            navItem.IsActive = navItem.Name == SelectedCategory;
            CategoryItems.Add(navItem);
        }

        // The fixed names are filtered out so they are not listed twice if the service also
        // reports them.
        foreach (var name in _pdfLibraryService.CategoryNames.Where(n =>
                     n != "All Files" && n != "New Files" && n != "Needs Review"))
        {
            var count = CountFilesIn(name);
            var item = new CategoryNavItem(name, count, false, "")
            {
                IsActive = name == SelectedCategory
            };
            CategoryItems.Add(item);
        }
    }

    /// <summary>
    /// The three fixed names are counted directly from file flags; any other name is counted as a
    /// category node.
    /// </summary>
    private int CountFilesIn(string category) =>
        category switch
        {
            "All Files" => _pdfLibraryService.Files.Count,
            "New Files" => _pdfLibraryService.Files.Count(f => f.IsNew),
            "Needs Review" => _pdfLibraryService.Files.Count(f => f.NeedsReview),
            _ => CountFilesInCategoryNode(category)
        };

    private int CountFilesInCategoryNode(string category)
    {
        // A folder name that maps to a built-in category uses the cached count. A name that maps
        // to Other is treated as a custom category and matched against CustomCategoryName,
        // ignoring case.
        var builtInCategory = category.FromFolderName();
        if (builtInCategory != PDFCategory.Other)
            return _categoryCounts.TryGetValue(builtInCategory, out var enumCount) ? enumCount : 0;

        return _pdfLibraryService.Files.Count(f =>
            string.Equals(f.CustomCategoryName, category, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Updates the existing items in place, setting the active flag and count on each, without
    /// rebuilding the list.
    /// </summary>
    private void UpdateCategorySelection()
    {
        foreach (var item in CategoryItems)
        {
            item.IsActive = item.Name == SelectedCategory;
            item.Count = CountFilesIn(item.Name);
        }
    }
}
