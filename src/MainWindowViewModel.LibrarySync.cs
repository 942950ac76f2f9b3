/*
 * Part of the main window's view model that keeps the library folders, the per-path stores and the
 * on-screen file list in step. Dropped PDFs are classified, copied into category folders and
 * registered in the added-date and needs-review stores, and then the library is reloaded. Whenever
 * a file's path changes or the file is recycled, the same path keys must be moved or removed in
 * _addedDateStore, _needsReviewStore, _pageCountStore and _contentIndex. After that, the list in
 * _pdfLibraryService is replaced through SetFiles and the views are rebuilt with
 * RefreshCategoryNames and RefreshFiles. A FileSystemWatcher with a 400 ms debounce, plus a
 * two-minute foreground poll, pulls in outside changes, and a generation counter keeps older toast
 * timers from hiding newer toasts.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// Finds an existing subfolder by checking all language folder names except the target name.
    /// Returns the full path if found, or null if no old folder exists.
    /// </summary>
    private string? FindLocalizedSubfolder(string categoryFolder, PDFSubcategory subcategory, string targetName)
    {
        // Walks the subcategory's folder names in the order AllFolderNames yields them and returns
        // the first that exists as a folder under the category folder, so when several exist the
        // earliest name in that order wins.
        foreach (var alternateName in subcategory.AllFolderNames())
        {
            // The comparison ignores case, so a folder whose name differs from the target only in
            // case counts as the target itself and is never reported as an old folder.
            if (string.Equals(alternateName, targetName, StringComparison.OrdinalIgnoreCase))
                continue;
            var candidatePath = Path.Combine(categoryFolder, alternateName);
            if (Directory.Exists(candidatePath))
                return candidatePath;
        }
        return null;
    }

    /// <summary>
    /// Moves a folder tree to a new path and appends one (old, new) pair per file to pathMappings,
    /// so MigratePathStores can later re-key the per-path stores. If the destination already
    /// exists, the two trees are merged instead of moved.
    /// </summary>
    private static void RenameDirectory(
        string source,
        string destination,
        List<(string Source, string Target)> pathMappings)
    {
        // A missing source, or a destination equal to it ignoring case, returns without touching
        // anything. This means a rename that only changes letter case is skipped here.
        if (!Directory.Exists(source) || string.Equals(source, destination, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Directory.Move cannot target an existing folder, so this branch merges level by level:
        // each subfolder recurses, and each file is moved on its own.
        if (Directory.Exists(destination))
        {
            foreach (var subdirectory in Directory.EnumerateDirectories(source))
            {
                var childDestination = Path.Combine(destination, Path.GetFileName(subdirectory));
                // Each child either merges again, when the destination already has that subfolder,
                // or falls through to the whole-folder move at the end of this method.
                RenameDirectory(subdirectory, childDestination, pathMappings);
            }

            foreach (var file in Directory.EnumerateFiles(source))
            {
                // The mapping records the path that GetUniqueTargetPath returned, so the stores
                // follow the file to the name it actually got rather than to its plain name.
                var fileDestination = GetUniqueTargetPath(Path.Combine(destination, Path.GetFileName(file)));
                File.Move(file, fileDestination);
                pathMappings.Add((file, fileDestination));
            }

            // Every child file and subfolder has already been moved out, so this recursive delete
            // clears away the source tree that is left.
            Directory.Delete(source, recursive: true);
            return;
        }

        // Mappings must be recorded before the move, because RecordDirectoryMappings enumerates
        // files under the source path, and that path no longer exists afterwards.
        RecordDirectoryMappings(source, destination, pathMappings);
        Directory.Move(source, destination);
    }

    private static void RecordDirectoryMappings(
        string sourceRoot,
        string targetRoot,
        List<(string Source, string Target)> pathMappings)
    {
        // Folders that can't be read are skipped, so their files get no mapping and their store
        // entries stay under the old paths.
        var enumeration = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
        // Trailing separators are trimmed so that skipping prefix length + 1 drops exactly one
        // separator. For example, root "C:\Lib\Old\" becomes the 10-character prefix "C:\Lib\Old".
        // The file "C:\Lib\Old\a\b.pdf" then yields "a\b.pdf", which maps to targetRoot\a\b.pdf.
        var sourceRootPrefix = sourceRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        foreach (var sourceFile in Directory.EnumerateFiles(sourceRoot, "*", enumeration))
        {
            // The prefix test is ordinal and case-sensitive. A file path that doesn't match keeps
            // only its file name, so its subfolder structure is lost in the mapping.
            var relativePath = sourceFile.StartsWith(sourceRootPrefix, StringComparison.Ordinal)
                ? sourceFile[(sourceRootPrefix.Length + 1)..]
                : Path.GetFileName(sourceFile);

            pathMappings.Add((sourceFile, Path.Combine(targetRoot, relativePath)));
        }
    }

    /// <summary>
    /// For each moved file, each store is re-keyed in the same order: read the value at the old
    /// path, remove it, then write it under the new path. Paths with no entry in a store are left
    /// alone in that store.
    /// </summary>
    private void MigratePathStores(IEnumerable<(string Source, string Target)> mappings)
    {
        foreach (var (source, target) in mappings)
        {
            var addedDate = _addedDateStore.GetAddedDate(source);
            if (addedDate is not null)
            {
                _addedDateStore.RemoveAddedDate(source);
                _addedDateStore.SetAddedDate(target, addedDate.Value);
            }

            if (_needsReviewStore.NeedsReview(source))
            {
                var reason = _needsReviewStore.ReviewReason(source);
                _needsReviewStore.RemoveNeedsReview(source);
                // A flag with no stored reason is re-saved with the reason "true", the same
                // default the drop path uses.
                _needsReviewStore.SetNeedsReview(true, reason ?? "true", target);
            }

            if (_pageCountStore.GetPageCount(source) is { } pageCount)
            {
                _pageCountStore.Remove(source);
                _pageCountStore.SetPageCount(target, pageCount);
            }

            // The content index is moved for every mapping without checking for an entry first,
            // unlike the three stores above.
            _contentIndex.Move(source, target);
        }
    }

    [RelayCommand]
    private void ToggleTheme()
    {
        // Dark switches to Light; any other value, including Light, switches to Dark.
        ThemeMode = ThemeMode == ThemeMode.Dark ? ThemeMode.Light : ThemeMode.Dark;
    }

    public void ApplyTheme()
    {
        // IsLightTheme and ThemeButtonGlyph are derived from ThemeMode, so they are announced here
        // for bindings to re-read before the classes and windows are updated.
        OnPropertyChanged(nameof(IsLightTheme));
        OnPropertyChanged(nameof(ThemeButtonGlyph));
        UpdateRootClasses();
        ApplyThemeToAllWindows();
    }

    private void ApplyThemeToAllWindows()
    {
        // Any mode other than Light maps to the Dark variant.
        var variant = ThemeMode == ThemeMode.Light ? Avalonia.Styling.ThemeVariant.Light : Avalonia.Styling.ThemeVariant.Dark;

        // The application-wide variant covers windows that don't set their own. The main window
        // and its owned windows are also set directly below, so a window with its own variant
        // follows too.
        if (Avalonia.Application.Current is { } app)
            app.RequestedThemeVariant = variant;

        // Update main window
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && desktop.MainWindow is { } mainWindow)
        {
            mainWindow.RequestedThemeVariant = variant;
            // Update all owned windows (dialogs)
            foreach (var window in mainWindow.OwnedWindows)
            {
                window.RequestedThemeVariant = variant;
            }
        }
    }

    private DriveScanScope GetSelectedDriveScanScope()
    {
        // Fixed is checked first, so if both flags are set the result is Fixed. If neither is set,
        // both drive kinds are scanned.
        if (IsScanFixedSelected)
            return DriveScanScope.Fixed;

        if (IsScanRemovableSelected)
            return DriveScanScope.Removable;

        return DriveScanScope.Both;
    }

    [RelayCommand]
    private async Task SelectLibraryAsync()
    {
        var path = await ShowFolderDialogAsync();
        if (!string.IsNullOrEmpty(path))
        {
            await ApplyLibraryFolderAsync(path);
        }
    }

    /// <summary>
    /// The service takes the new path first. The settings store then saves the raw argument, while
    /// LibraryPath shows the service's value, which may be normalized.
    /// </summary>
    public async Task ApplyLibraryFolderAsync(string path)
    {
        await _pdfLibraryService.SetLibraryPathAsync(path);

        // Bound properties and the watcher are updated on the UI thread. ConfigureLibraryWatcher
        // must run after LibraryPath is assigned, because it reads that property.
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            LibraryPath = _pdfLibraryService.LibraryPath;
            _settingsStore.LibraryPath = path;
            ConfigureLibraryWatcher();
            StatusMessage = _pdfLibraryService.StatusMessage;
            SyncCategoriesWithFolder();
            RefreshCategoryNames();
            RefreshCategoryTree();
            RefreshFiles();
        });
    }

    [RelayCommand]
    private async Task SelectScanRootAsync()
    {
        var path = await ShowFolderDialogAsync();
        if (!string.IsNullOrEmpty(path))
        {
            // Only the property and a status hint are set here; no scan starts.
            ScanRoot = path;
            StatusMessage = LocalizationManager.Instance.T("selectScanRootFirst");
        }
    }

    [RelayCommand]
    private async Task SelectDestinationAsync()
    {
        var path = await ShowFolderDialogAsync();
        if (!string.IsNullOrEmpty(path))
        {
            DestinationPath = path;
            // The property is updated before the service call, so it shows the chosen folder even
            // if the service reports a problem in StatusMessage.
            await _pdfLibraryService.SetDestinationPathAsync(path);
            StatusMessage = _pdfLibraryService.StatusMessage;
        }
    }

    public async Task<string?> ShowFolderDialogAsync()
    {
        var dialog = new OpenFolderDialog();
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && desktop.MainWindow is not null)
        {
            // With a desktop main window available, the folder picker is owned by it; otherwise it
            // opens with no owner.
            return await dialog.ShowAsync(desktop.MainWindow);
        }
        return await dialog.ShowAsync(null);
    }

    [RelayCommand]
    private void ShowAbout()
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
        {
            StatusMessage = LocalizationManager.Instance.T("aboutLater");
            return;
        }

        var aboutWindow = new AboutWindow();
        // The dialog is modal to the main window, but its task is discarded, so the command
        // returns at once.
        _ = aboutWindow.ShowDialog(desktop.MainWindow);
    }

    [RelayCommand]
    private void ShowHelp()
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
        {
            // Without a desktop main window there is nothing to own the help window, so only a
            // status text is shown.
            StatusMessage = LocalizationManager.Instance.T("help");
            return;
        }

        var helpWindow = new HelpWindow();
        _ = helpWindow.ShowDialog(desktop.MainWindow);
    }

    [RelayCommand]
    private void OpenSettings()
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
            return;

        // The settings view model receives this instance along with the settings store, and a new
        // one is created each time the window opens.
        var settingsViewModel = new ViewModels.SettingsViewModel(_settingsStore, this);
        var settingsWindow = new SettingsWindow { DataContext = settingsViewModel };
        _ = settingsWindow.ShowDialog(desktop.MainWindow);
    }

    private void ConfigureLibraryWatcher()
    {
        // Any earlier watcher is disposed before a new one is made, so at most one is ever
        // subscribed. A blank or missing library path leaves no watcher at all.
        _libraryWatcher?.Dispose();
        _libraryWatcher = null;

        if (string.IsNullOrWhiteSpace(LibraryPath) || !Directory.Exists(LibraryPath))
        {
            return;
        }

        _libraryWatcher = new FileSystemWatcher(LibraryPath, "*.pdf")
        {
            IncludeSubdirectories = true,
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName
                | NotifyFilters.Size | NotifyFilters.LastWrite,
            EnableRaisingEvents = true
        };
        // Create, delete, rename and change events all lead to the same debounced refresh.
        _libraryWatcher.Created += OnLibraryChanged;
        _libraryWatcher.Deleted += OnLibraryChanged;
        _libraryWatcher.Renamed += OnLibraryRenamed;
        _libraryWatcher.Changed += OnLibraryChanged;
        _libraryWatcher.Error += OnLibraryWatcherError;
    }

    private void OnLibraryChanged(object? sender, FileSystemEventArgs e) => ScheduleLibraryRefresh();

    private void OnLibraryRenamed(object? sender, RenamedEventArgs e) => ScheduleLibraryRefresh();

    private void OnLibraryWatcherError(object? sender, ErrorEventArgs e)
    {
        // After an error the watcher is thrown away and not rebuilt here. Until
        // ConfigureLibraryWatcher runs again, only the periodic check notices changes on disk.
        StatusMessage = LocalizationManager.Instance.T("monitoringStopped", e.GetException().Message);
        _libraryWatcher?.Dispose();
        _libraryWatcher = null;
    }

    private void ScheduleLibraryRefresh()
    {
        // Debounce: each event cancels the pending refresh and starts a new one. A burst of ten
        // events within 400 ms therefore leads to a single disk refetch.
        _watcherRefreshCts?.Cancel();
        _watcherRefreshCts = new CancellationTokenSource();
        var token = _watcherRefreshCts.Token;

        _ = Task.Run(async () =>
        {
            // A cancel during the wait throws here and ends the task. The check below covers a
            // cancel that lands just after the delay finishes.
            await Task.Delay(400, token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            FileSystemSnapshot snapshot;
            try
            {
                // The disk scan runs off the UI thread. Any exception ends this refresh without
                // changing state, and the next event schedules another.
                snapshot = _pdfLibraryService.RefetchFromDisk();
            }
            catch
            {
                return;
            }

            // A newer refresh may have been scheduled during the scan, in which case this older
            // snapshot is dropped and never committed.
            if (token.IsCancellationRequested)
            {
                return;
            }

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // The snapshot is committed on the UI thread before the views are rebuilt, because
                // the names, tree and file list read from the service's updated data.
                _pdfLibraryService.CommitRefetch(snapshot);
                RefreshCategoryNames();
                RefreshCategoryTree();
                RefreshFiles();
                StartContentIndex();
            });
        }, token);
    }

    /// <summary>
    /// Backstop for volumes that never raise file-system events (network
    /// shares, some removable media): every two minutes, while this window is
    /// in the foreground, check whether the library has changed at all.
    /// </summary>
    private void StartPeriodicLibraryCheck()
    {
        // Calling this again cancels the earlier loop, so only one poll runs at a time.
        _periodicCheckCts?.Cancel();
        _periodicCheckCts = new CancellationTokenSource();
        var token = _periodicCheckCts.Token;

        _ = Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The token also cancels the two-minute wait, so Dispose stops the loop
                    // without waiting up to 120 s.
                    await Task.Delay(TimeSpan.FromSeconds(120), token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                // Only while the window is active: nothing is visibly out of
                // date on an unfocused window, and the scan costs disk reads
                // proportional to the whole library.
                if (AppWindowActivity.IsAnyAppWindowActive())
                {
                    // This call runs on the background task rather than the UI thread; a change it
                    // found is committed on the UI thread and the views follow it there. A library
                    // that can't be read is logged and the loop checks again next time.
                    try
                    {
                        if (_pdfLibraryService.RefreshFilesIfChanged())
                            await Dispatcher.UIThread.InvokeAsync(() =>
                            {
                                RefreshCategoryNames();
                                RefreshCategoryTree();
                                RefreshFiles();
                                StartContentIndex();
                            });
                    }
                    catch (Exception ex)
                    {
                        AppLogger.Error("PeriodicLibraryCheck", ex);
                    }
                }
            }
        }, token);
    }

    public void Dispose()
    {
        // Both background tasks are cancelled and the watcher is released before the page-count
        // cache is written out.
        _periodicCheckCts?.Cancel();
        _watcherRefreshCts?.Cancel();
        _libraryWatcher?.Dispose();
        _libraryWatcher = null;
        try
        {
            _pageCountStore.Flush();
        }
        catch
        {
            // Best effort: the cache is rebuildable.
        }
    }

    /// <summary>
    /// Drop flow: collect PDF paths from dropped files and folders, remove duplicates, then
    /// classify and copy each file. After that, the library is reloaded once, indexing starts, and
    /// one toast is shown.
    /// </summary>
    public async Task HandleDroppedFilesAsync(IEnumerable<string> files)
    {
        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return;
        }

        var pdfPaths = new List<string>();
        foreach (var path in files)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                continue;
            }

            if (File.Exists(path))
            {
                // Dropped files that don't end in .pdf, in any letter case, are ignored. For
                // dropped folders, the PDF paths come from _fileScannerService.
                if (path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    pdfPaths.Add(path);
                }
            }
            else if (Directory.Exists(path))
            {
                var nested = await _fileScannerService.ScanAsync(path);
                foreach (var nestedFile in nested)
                {
                    pdfPaths.Add(nestedFile.Path);
                }
            }
        }

        // De-duplicate the candidate list
        var distinctPaths = new List<string>();
        // Duplicates are removed ignoring case and the first spelling is kept; for example,
        // "C:\A.pdf" and "c:\a.pdf" give one entry. The check compares each path with every path
        // already kept.
        foreach (var p in pdfPaths)
        {
            if (!distinctPaths.Any(existing => string.Equals(existing, p, StringComparison.OrdinalIgnoreCase)))
                distinctPaths.Add(p);
        }

        if (distinctPaths.Count == 0)
        {
            ShowToast(LocalizationManager.Instance.T("dropNoPdf"));
            return;
        }

        int added = 0;
        int duplicates = 0;

        foreach (var path in distinctPaths)
        {
            // Existence is checked again because a file can disappear between collecting the list
            // and copying it.
            if (!File.Exists(path))
            {
                continue;
            }

            try
            {
                var model = new PDFFileModel { Path = path };
                // Each file is classified in its own call. If the call returns an empty list, the
                // unclassified model is used, and ResolveTargetFolder decides where it goes.
                var classified = await _aiClassifierService.ClassifyAsync(
                    new[] { model },
                    ActiveAIProviderEnum,
                    OpenAIKey,
                    GeminiKey,
                    OpenRouterKey,
                    OpenRouterModel);

                var result = classified.Count > 0 ? classified[0] : model;
                var targetFolder = ResolveTargetFolder(destinationRoot, result);
                Directory.CreateDirectory(targetFolder);

                var targetPath = Path.Combine(targetFolder, Path.GetFileName(path));

                // Check for duplicates in the target folder
                if (File.Exists(targetPath))
                {
                    // Duplicate detection: compare file size only.
                    try
                    {
                        long sourceSize = new FileInfo(path).Length;
                        long targetSize = new FileInfo(targetPath).Length;
                        if (sourceSize == targetSize)
                        {
                            duplicates++;
                            continue;
                        }
                    }
                    catch { }

                    // Not a real duplicate — generate unique name
                    targetPath = GetUniqueTargetPath(targetPath);
                }

                // The source file is copied, not moved, and stays where it was; the library only
                // gains the copy.
                File.Copy(path, targetPath);

                // Record when the file was added
                var dateAdded = DateTime.UtcNow;
                // Both stores are keyed by the copy's path inside the library, not by the dropped
                // source path.
                _addedDateStore.SetAddedDate(targetPath, dateAdded);

                // Store review flag
                if (result.NeedsReview)
                {
                    // The reason is stored as lowercase text, and a missing reason falls back to
                    // "true".
                    var reviewReason = result.ReviewReason?.ToString().ToLowerInvariant() ?? "true";
                    _needsReviewStore.SetNeedsReview(true, reviewReason, targetPath);
                }

                added++;
            }
            catch (Exception ex)
            {
                // One failed file doesn't stop the loop. Each failure overwrites StatusMessage, so
                // only the last error remains visible.
                StatusMessage = LocalizationManager.Instance.T("errorAddingFile", ex.Message);
            }
        }

        // The reload and indexing run once after all copies rather than after each file.
        await ReloadLibraryAsync();
        StartContentIndex();

        // The added count takes priority. The duplicates toast shows only when nothing was added,
        // and if every file failed, no toast appears.
        if (added > 0)
        {
            ShowToast(LocalizationManager.Instance.T("dropAdded", added));
        }
        else if (duplicates > 0)
        {
            ShowToast(LocalizationManager.Instance.T("dropDuplicates"));
        }
    }

    /// <summary>
    /// Order of choice: a custom category, with its custom subcategory if one is set; then Other,
    /// which goes to the root; then the category folder alone when there is no subcategory;
    /// otherwise category\subcategory. For example, custom category "Taxes" with subcategory
    /// "Receipts" resolves to root\Taxes\Receipts.
    /// </summary>
    private static string ResolveTargetFolder(string root, PDFFileModel file)
    {
        var lang = LocalizationManager.Instance.CurrentLanguage;

        // Use CustomCategoryName if set
        if (!string.IsNullOrWhiteSpace(file.CustomCategoryName))
        {
            if (!string.IsNullOrWhiteSpace(file.SubcategoryName))
                return Path.Combine(root, file.CustomCategoryName.Trim(), file.SubcategoryName.Trim());
            return Path.Combine(root, file.CustomCategoryName.Trim());
        }

        // Files classed as Other go straight into the root, and any subcategory they carry is
        // ignored.
        if (file.Category == PDFCategory.Other)
            return root;

        var categoryFolder = Path.Combine(root, file.Category.FolderName(lang));
        if (file.Subcategory == PDFSubcategory.None)
            return categoryFolder;

        // Use built-in subcategory
        var subFolderName = file.Subcategory.FolderName(lang);
        return Path.Combine(categoryFolder, subFolderName);
    }

    [RelayCommand]
    private void OpenFile(PDFFileModel? file)
    {
        if (file is { })
        {
            FileOperationsService.OpenFile(file.Path);
        }
    }

    [RelayCommand]
    private void ShowInExplorer(PDFFileModel? file)
    {
        if (file is { })
        {
            FileOperationsService.OpenInExplorer(file.Path);
        }
    }

    [RelayCommand]
    private void DeleteFile(PDFFileModel? file)
    {
        if (file is null)
        {
            return;
        }

        // Stores and the list change only if the recycle succeeds. On failure nothing is updated
        // and no toast appears.
        if (FileOperationsService.DeleteToRecycleBin(file.Path))
        {
            _addedDateStore.RemoveAddedDate(file.Path);
            _needsReviewStore.RemoveNeedsReview(file.Path);
            _pageCountStore.Remove(file.Path);
            _contentIndex.Remove(file.Path);
            // The file is removed from the service's list by Id, not by path.
            _pdfLibraryService.SetFiles(_pdfLibraryService.Files.Where(f => f.Id != file.Id));
            RefreshCategoryNames();
            RefreshFiles();
            ShowToast(LocalizationManager.Instance.T("toastDeleted"));
        }
    }

    [RelayCommand]
    private void DeleteSelected()
    {
        // The selection is copied into a list first, so the loop does not run over the list that
        // SetFiles replaces below.
        var recycledIds = new HashSet<Guid>();
        foreach (var file in _pdfLibraryService.Files.Where(f => SelectedFileIds.Contains(f.Id)).ToList())
        {
            if (FileOperationsService.DeleteToRecycleBin(file.Path))
            {
                // Store entries are cleared only for files that were actually recycled.
                recycledIds.Add(file.Id);
                _addedDateStore.RemoveAddedDate(file.Path);
                _needsReviewStore.RemoveNeedsReview(file.Path);
                _pageCountStore.Remove(file.Path);
                _contentIndex.Remove(file.Path);
            }
        }

        // The in-memory list drops the recycled Ids only, so a file still on disk stays listed, and
        // the selection set is then emptied. The toast appears only if something was recycled.
        _pdfLibraryService.SetFiles(_pdfLibraryService.Files.Where(f => !recycledIds.Contains(f.Id)));
        SelectedFileIds.Clear();
        RefreshCategoryNames();
        RefreshFiles();
        if (recycledIds.Count > 0)
            ShowToast(LocalizationManager.Instance.T("toastDeleted"));
        RaiseSelectionChanged();
    }

    [RelayCommand]
    private void ToggleFileSelection(PDFFileModel? file)
    {
        if (file is null)
        {
            return;
        }

        // A file that is already selected gets deselected, and any other file gets selected.
        // Either way, listeners are notified after the change.
        if (SelectedFileIds.Contains(file.Id))
        {
            SelectedFileIds.Remove(file.Id);
        }
        else
        {
            SelectedFileIds.Add(file.Id);
        }

        RaiseSelectionChanged();
    }

    [RelayCommand]
    private void MarkAsReviewed(PDFFileModel? file)
    {
        // The needs-review store entry is removed, and the file's record is replaced with a copy
        // whose flag and reason are cleared and whose ScanState is Done.
        if (file is null) return;

        // Remove from needs-review persistence
        _needsReviewStore.RemoveNeedsReview(file.Path);

        // Update the library's file list
        _pdfLibraryService.SetFiles(
            _pdfLibraryService.Files.Select(f =>
                f.Id == file.Id
                    ? f with { NeedsReview = false, ReviewReason = null, ScanState = ScanState.Done }
                    : f));

        RefreshCategoryNames();
        RefreshFiles();
    }

    // MARK: - Sort Options

    [RelayCommand]
    private void SetSortByName()
    {
        // Choosing a new sort key starts in ascending order, and clicking the same key again flips
        // the direction. For example, DateDesc followed by size gives SizeAsc.
        SortOption = SortOption == SortOption.NameAsc ? SortOption.NameDesc : SortOption.NameAsc;
    }

    [RelayCommand]
    private void SetSortBySize()
    {
        SortOption = SortOption == SortOption.SizeAsc ? SortOption.SizeDesc : SortOption.SizeAsc;
    }

    [RelayCommand]
    private void SetSortByDate()
    {
        SortOption = SortOption == SortOption.DateAsc ? SortOption.DateDesc : SortOption.DateAsc;
    }

    private void ShowToast(string message)
    {
        // Each toast gets a new generation number. If toast A (generation 1) appears at 0 s and
        // toast B (generation 2) at 2 s, A's timer wakes at 3 s, sees 1 ≠ 2 and leaves B alone; B
        // fades at 5 s.
        int generation = ++_toastGeneration;
        ToastMessage = message;
        ToastOpacity = 1;
        OnPropertyChanged(nameof(HasToast));
        // The hide task is not awaited, so ShowToast returns at once while the timer runs.
        HideToastAfterDelayAsync(generation);
    }

    private async Task HideToastAfterDelayAsync(int generation)
    {
        try
        {
            // The toast is fully visible for 3 s, fades through opacity 0 for 250 ms, and then its
            // text is cleared so HasToast becomes false.
            await Task.Delay(3000);
            if (generation != _toastGeneration)
            {
                return;
            }
            ToastOpacity = 0;
            await Task.Delay(250);
            if (generation != _toastGeneration)
            {
                return;
            }
            ToastMessage = null;
            OnPropertyChanged(nameof(HasToast));
        }
        catch
        {
            // Any exception during the delays clears the toast right away.
            ToastMessage = null;
            OnPropertyChanged(nameof(HasToast));
        }
    }

    public bool HasToast => !string.IsNullOrWhiteSpace(ToastMessage);

    // MARK: - Library Move Operations

    public async Task<bool> MoveFileAsync(PDFFileModel? file, PDFCategory category)
    {
        if (file is null)
        {
            return false;
        }

        // Every move entry point checks the library root first and shows the same toast when none
        // is set.
        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return false;
        }

        var lang = LocalizationManager.Instance.CurrentLanguage;
        // The target is root\category folder in the current language. There is no special case for
        // Other here, unlike ResolveTargetFolder.
        var targetFolder = Path.Combine(destinationRoot, category.FolderName(lang));

        return await MoveFileToFolderAsync(file, targetFolder, category.FolderName(lang), category, PDFSubcategory.None);
    }

    public async Task<bool> MoveFileAsync(PDFFileModel? file, PDFSubcategory subcategory)
    {
        if (file is null)
        {
            return false;
        }

        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return false;
        }

        var lang = LocalizationManager.Instance.CurrentLanguage;
        // The category folder comes from the subcategory's parent, so the target is
        // root\parent\subcategory in the current language.
        var parentCategory = subcategory.ParentCategory();
        var targetFolder = Path.Combine(
            destinationRoot,
            parentCategory.FolderName(lang),
            subcategory.FolderName(lang));

        return await MoveFileToFolderAsync(
            file,
            targetFolder,
            subcategory.FolderName(lang),
            parentCategory,
            subcategory,
            subcategory.FolderName(lang));
    }

    /// <summary>Move a single file to a user-defined custom category.</summary>
    public async Task<bool> MoveToCustomCategoryAsync(PDFFileModel? file, string customCategoryName)
    {
        if (file is null || string.IsNullOrWhiteSpace(customCategoryName))
        {
            return false;
        }

        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return false;
        }

        // The trimmed name is used as a folder directly under the root, and no built-in category
        // is passed on.
        var targetFolder = Path.Combine(destinationRoot, customCategoryName.Trim());

        return await MoveFileToFolderAsync(
            file,
            targetFolder,
            customCategoryName.Trim(),
            null, // no built-in category
            PDFSubcategory.None,
            null, // no subcategory
            customCategoryName.Trim());
    }

    /// <summary>Move a single file to a user-defined custom subcategory under a specific parent category.</summary>
    public async Task<bool> MoveToCustomSubcategoryAsync(PDFFileModel? file, string subcategoryName, string parentCategoryName)
    {
        if (file is null || string.IsNullOrWhiteSpace(subcategoryName) || string.IsNullOrWhiteSpace(parentCategoryName))
        {
            return false;
        }

        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return false;
        }

        // Both names are trimmed and used as folder names, giving root\parent\subcategory.
        var targetFolder = Path.Combine(destinationRoot, parentCategoryName.Trim(), subcategoryName.Trim());

        return await MoveFileToFolderAsync(
            file,
            targetFolder,
            subcategoryName.Trim(),
            null, // no built-in category
            PDFSubcategory.None,
            subcategoryName.Trim(),
            parentCategoryName.Trim());
    }

    /// <summary>Move a file to a built-in category's custom subcategory (rename-added subcategory).</summary>
    public async Task<bool> MoveFileToBuiltInCustomSubcategoryAsync(PDFFileModel? file, string subcategoryName, PDFCategory category)
    {
        // Other is rejected, so the parent folder is always a built-in category folder in the
        // current language.
        if (file is null || string.IsNullOrWhiteSpace(subcategoryName) || category == PDFCategory.Other)
        {
            return false;
        }

        var destinationRoot = ResolveLibraryRoot();
        if (string.IsNullOrWhiteSpace(destinationRoot))
        {
            ShowToast(LocalizedSelectDestinationFirst);
            return false;
        }

        var lang = LocalizationManager.Instance.CurrentLanguage;
        var trimmed = subcategoryName.Trim();
        var targetFolder = Path.Combine(
            destinationRoot,
            category.FolderName(lang),
            trimmed);

        return await MoveFileToFolderAsync(
            file,
            targetFolder,
            trimmed,
            category,
            PDFSubcategory.None,
            trimmed);
    }

    public async Task<int> MoveSelectedAsync(PDFCategory category)
    {
        var count = 0;
        // The selection is copied before moving because each move changes the files. A failed move
        // doesn't stop the loop, and only files that moved are deselected.
        var selected = SelectedFiles().ToList();
        var moved = new List<PDFFileModel>();
        foreach (var file in selected)
        {
            if (await MoveFileAsync(file, category))
            {
                count++;
                moved.Add(file);
            }
        }
        if (count > 0)
        {
            ClearSelectionForFiles(moved);
        }
        return count;
    }

}
