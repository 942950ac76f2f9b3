/*
 * Moves or copies PDF files between categories and keeps the category view and file cards in step
 * with the library. The three MoveSelected methods work the same way: they snapshot the current
 * selection, move each file, count the successes and clear the selection only for files that
 * moved. Every selection method overwrites all selection fields (category name, enum, subcategory,
 * custom category, filters) and then runs the same sequence: UpdateCategorySelection,
 * RaiseCategoryCountsChanged, RefreshFiles. RefreshFiles rebuilds Files from FilterFiles and then
 * updates FileCards in place rather than recreating them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Controls;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.Models;
using System.Linq;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    public async Task<int> MoveSelectedAsync(PDFSubcategory subcategory)
    {
        // The count is returned to callers, so a caller can tell that nothing moved (0) when every
        // per-file move reported failure.
        var count = 0;
        var moved = new List<PDFFileModel>();
        // ToList snapshots the selection first, because moving a file can change the library and
        // the selection while the loop is still running.
        foreach (var file in SelectedFiles().ToList())
        {
            if (await MoveFileAsync(file, subcategory))
            {
                count++;
                moved.Add(file);
            }
        }
        // Files that failed to move stay selected, so the user can retry just those files.
        if (count > 0) ClearSelectionForFiles(moved);
        return count;
    }

    public async Task<int> MoveSelectedToCustomCategoryAsync(string customCategoryName)
    {
        var count = 0;
        var moved = new List<PDFFileModel>();
        foreach (var file in SelectedFiles().ToList())
        {
            if (await MoveToCustomCategoryAsync(file, customCategoryName))
            {
                count++;
                moved.Add(file);
            }
        }
        if (count > 0) ClearSelectionForFiles(moved);
        return count;
    }

    public async Task<int> MoveSelectedToCustomSubcategoryAsync(string subcategoryName, string parentCategoryName)
    {
        var count = 0;
        var moved = new List<PDFFileModel>();
        foreach (var file in SelectedFiles().ToList())
        {
            if (await MoveToCustomSubcategoryAsync(file, subcategoryName, parentCategoryName))
            {
                count++;
                moved.Add(file);
            }
        }
        if (count > 0) ClearSelectionForFiles(moved);
        return count;
    }

    /// <summary>
    /// A non-empty SelectedFileIds takes precedence; the per-model IsSelected flags are consulted
    /// only when that set is empty.
    /// </summary>
    private IEnumerable<PDFFileModel> SelectedFiles() =>
        SelectedFileIds.Count == 0
            ? _pdfLibraryService.Files.Where(f => f.IsSelected)
            : _pdfLibraryService.Files.Where(f => SelectedFileIds.Contains(f.Id));

    /// <summary>
    /// Any file with a custom category name counts as Other, whatever its Category field holds.
    /// </summary>
    private PDFCategory CurrentCategoryOf(PDFFileModel file) =>
        file.CustomCategoryName != null ? PDFCategory.Other : file.Category;

    /// <summary>
    /// Returns the path unchanged if no file is there; otherwise it tries "name (1).ext", "name
    /// (2).ext" and so on. For example, if report.pdf and report (1).pdf both exist, it returns
    /// report (2).pdf. The loop stops when i reaches 10000, so the last candidate tried is returned
    /// even if that file exists.
    /// </summary>
    private static string GetUniqueTargetPath(string path)
    {
        var dir = Path.GetDirectoryName(path) ?? string.Empty;
        var name = Path.GetFileNameWithoutExtension(path);
        var ext = Path.GetExtension(path);
        var candidate = path;
        var i = 1;
        while (File.Exists(candidate) && i < 10000)
        {
            candidate = Path.Combine(dir, $"{name} ({i}){ext}");
            i++;
        }
        return candidate;
    }

    /// <summary>Путь к папке MyPDF: явный LibraryPath или DestinationPath/MyPDF (только если папка уже существует).</summary>
    private string ResolveLibraryRoot()
    {
        // An explicit LibraryPath wins only if the folder exists on disk; the placeholder text is
        // treated like an empty value.
        if (!string.IsNullOrWhiteSpace(LibraryPath)
            && LibraryPath != "Не выбрана"
            && Directory.Exists(LibraryPath))
            return LibraryPath;

        if (!string.IsNullOrWhiteSpace(DestinationPath)
            && DestinationPath != "Не выбрана")
        {
            // The fallback does not check DestinationPath itself, only its MyPDF subfolder;
            // callers get an empty string when no library folder is found.
            var candidate = Path.Combine(DestinationPath, "MyPDF");
            return Directory.Exists(candidate) ? candidate : string.Empty;
        }

        return string.Empty;
    }

    private async Task ReloadLibraryAsync()
    {
        // The refresh steps below read the data the service has just reloaded, so they must run
        // after this await completes.
        await _pdfLibraryService.LoadLibraryAsync();
        RefreshCategoryNames();
        RefreshCategoryTree();
        RefreshFiles();
        RaiseCategoryCountsChanged();
    }

    [RelayCommand]
    private async Task MoveSelectedToCustomCategory(string customCategoryName)
    {
        await MoveSelectedToCustomCategoryAsync(customCategoryName);
    }

    [RelayCommand]
    private async Task MoveSelectedToCustomSubcategory(string subcategoryName)
    {
        // The custom category viewed is the first choice of parent when it holds this subcategory;
        // otherwise the lookup below finds the parent.
        var parentCategoryName = SelectedCustomCategory is { } viewed
            && CategoryManager.GetCustomSubcategories(viewed).Contains(subcategoryName) ? viewed : null;
        var builtInParent = PDFCategory.Other;

        // Если родительская категория не найдена, определяем её по имени подкатегории.
        if (string.IsNullOrWhiteSpace(parentCategoryName))
        {
            var manager = CategoryManager;
            // When several custom categories contain a subcategory with this name, the first one
            // listed wins.
            parentCategoryName = manager.CustomCategories
                .FirstOrDefault(cat => manager.GetCustomSubcategories(cat).Contains(subcategoryName));

            if (parentCategoryName is null)
            {
                // Built-in parents are searched only if no custom category matched. Other is
                // skipped, because builtInParent keeps the value Other to mean that no parent was
                // found.
                foreach (var category in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
                {
                    if (manager.GetBuiltInCustomSubcategories(category).Contains(subcategoryName))
                    {
                        builtInParent = category;
                        break;
                    }
                }
            }
        }

        // If no parent of either kind was found, the command does nothing and shows no message.
        // Only the built-in branch shows a toast.
        if (!string.IsNullOrWhiteSpace(parentCategoryName))
        {
            await MoveSelectedToCustomSubcategoryAsync(subcategoryName, parentCategoryName);
        }
        else if (builtInParent is not PDFCategory.Other)
        {
            var count = 0;
            var moved = new List<PDFFileModel>();
            foreach (var file in SelectedFiles().ToList())
            {
                if (await MoveFileToBuiltInCustomSubcategoryAsync(file, subcategoryName, builtInParent))
                {
                    count++;
                    moved.Add(file);
                }
            }
            if (count > 0)
            {
                ClearSelectionForFiles(moved);
                ShowToast(LocalizationManager.Instance.T("toastMoved", subcategoryName));
            }
        }
    }

    [RelayCommand]
    private async Task OrganizeToFolderAsync()
    {
        var folderPath = await ShowFolderDialogAsync();
        if (string.IsNullOrWhiteSpace(folderPath)) return;

        // This copies files and does not move them. With no selected IDs it copies the whole
        // library; unlike SelectedFiles, it does not fall back to the IsSelected flags.
        var toCopy = SelectedFileIds.Count > 0
            ? _pdfLibraryService.Files.Where(f => SelectedFileIds.Contains(f.Id)).ToList()
            : _pdfLibraryService.Files.ToList();

        if (toCopy.Count == 0)
        {
            ShowToast(LocalizationManager.Instance.T("noFiles"));
            return;
        }

        // The progress state is set before the loop and reset in the finally block, so the UI
        // leaves organizing mode even if an exception escapes.
        IsOrganizing = true;
        ScanProgress = 0;
        OrganizeProgress = (0, 0);

        try
        {
            var total = toCopy.Count;
            var copied = 0;
            for (var i = 0; i < total; i++)
            {
                var file = toCopy[i];
                try
                {
                    // The copy keeps the source file name; a name clash is resolved by adding a
                    // numbered suffix instead of overwriting.
                    var targetPath = Path.Combine(folderPath, Path.GetFileName(file.Path));
                    targetPath = GetUniqueTargetPath(targetPath);
                    File.Copy(file.Path, targetPath);
                    copied++;
                }
                catch { /* пропускаем */ }
                // Progress moves forward after every file, whether its copy succeeded or not. For
                // example, with 4 files, after the second file ScanProgress is 0.5 and
                // OrganizeProgress is (2, 4).
                ScanProgress = (double)(i + 1) / total;
                OrganizeProgress = (i + 1, total);
                CurrentScanPath = file.Name;
            }

            // The messages count the files actually copied, so a failed copy is not reported.
            StatusMessage = LocalizationManager.Instance.T("copyComplete", copied, folderPath);
            ShowToast(LocalizationManager.Instance.T("toastCopied", copied, Path.GetFileName(folderPath)));
        }
        finally
        {
            IsOrganizing = false;
            ScanProgress = 0;
            CurrentScanPath = string.Empty;
        }
    }

    private void SetSelectedCategory(string? category)
    {
        // The three pseudo-categories are fixed English keys here, independent of the UI language.
        // Every other name is mapped with FromFolderName: a built-in match sets
        // SelectedCategoryEnum, and anything else is treated as a custom category name.
        SelectedCategory = category;
        ShowNewFilesFilter = category == "New Files";
        ShowNeedsReviewFilter = category == "Needs Review";
        SelectedCategoryEnum = null;
        SelectedSubcategory = null;
        SelectedSubcategoryName = null;
        SelectedCustomCategory = null;
        if (category is not "All Files" and not "New Files" and not "Needs Review")
        {
            var builtIn = category.FromFolderName();
            if (builtIn != PDFCategory.Other)
                SelectedCategoryEnum = builtIn;
            else
                SelectedCustomCategory = category;
        }
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
        // Only this selection path raises the nav-button state changes; the typed Select methods
        // below do not raise them.
        RaiseNavSelectionChanged();
    }

    private void RaiseNavSelectionChanged()
    {
        OnPropertyChanged(nameof(NavAllFilesActive));
        OnPropertyChanged(nameof(NavNewFilesActive));
        OnPropertyChanged(nameof(NavNeedsReviewActive));
    }

    /// <summary>
    /// The Select and Show command pairs lead to the same state change.
    /// </summary>
    [RelayCommand] private void SelectAllFiles() => SetSelectedCategory("All Files");
    [RelayCommand] private void SelectNewFiles() => SetSelectedCategory("New Files");
    [RelayCommand] private void SelectNeedsReview() => SetSelectedCategory("Needs Review");
    [RelayCommand] private void ShowAllFiles() => SetSelectedCategory("All Files");
    [RelayCommand] private void ShowNewFiles() => SetSelectedCategory("New Files");
    [RelayCommand] private void ShowNeedsReview() => SetSelectedCategory("Needs Review");

    [RelayCommand]
    private void SelectCategory(object? item)
    {
        // Items that are neither a string nor a CategoryNode are ignored.
        if (item is string category)
            SetSelectedCategory(category);
        else if (item is CategoryNode node)
            SelectCategoryNode(node);
    }

    private void SelectCategoryNode(CategoryNode node)
    {
        // A built-in node is resolved in order: a custom subcategory under a built-in parent, then
        // a "Category_Subcategory" ID, then a plain category taken from the node name.
        if (node.IsBuiltIn)
        {
            if (node.ParentCategoryId is not null && node.CategoryId.StartsWith(CategoryNode.CustomSubcategoryIdPrefix))
            {
                // The part of the ID after the prefix is the user-defined subcategory name.
                var subcategoryName = node.CategoryId[CategoryNode.CustomSubcategoryIdPrefix.Length..];
                if (Enum.TryParse<PDFCategory>(node.ParentCategoryId, out var parentCategory) &&
                    parentCategory != PDFCategory.Other)
                {
                    SelectBuiltInCustomSubcategory(parentCategory, subcategoryName);
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(node.CategoryId))
            {
                // Requiring underscore > 0 rules out an empty category part. The category part
                // only has to parse; the parent that is actually selected comes from
                // subcategory.ParentCategory(), not from this prefix.
                var underscore = node.CategoryId.IndexOf('_');
                if (underscore > 0 &&
                    Enum.TryParse<PDFCategory>(node.CategoryId[..underscore], out _) &&
                    Enum.TryParse<PDFSubcategory>(node.CategoryId[(underscore + 1)..], out var subcategory))
                {
                    SelectSubcategory(subcategory);
                    return;
                }
            }

            // A node name that maps to Other goes through SetSelectedCategory, which treats it as
            // a custom category name.
            var category = node.Name.FromFolderName();
            if (category != PDFCategory.Other)
                SelectCategory(category);
            else
                SetSelectedCategory(node.Name);
            return;
        }

        // A custom node with children, or one whose name matches its category case-insensitively,
        // is the category itself; any other custom node is a subcategory of it.
        if (node.CustomCategoryName is not null)
        {
            if (node.Children.Count > 0 || string.Equals(node.Name, node.CustomCategoryName, StringComparison.OrdinalIgnoreCase))
                SelectCustomCategory(node.CustomCategoryName);
            else
                SelectCustomSubcategory(node.Name, node.CustomCategoryName);
        }
    }

    private void SelectCategory(PDFCategory category)
    {
        // SelectedCategory holds the folder name in the current UI language, so its text changes
        // with the language while SelectedCategoryEnum stays the same.
        SelectedCategory = category.FolderName(LocalizationManager.Instance.CurrentLanguage);
        SelectedCategoryEnum = category;
        SelectedSubcategory = null;
        SelectedSubcategoryName = null;
        SelectedCustomCategory = null;
        ShowNewFilesFilter = false;
        ShowNeedsReviewFilter = false;
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
    }

    private void SelectSubcategory(PDFSubcategory subcategory)
    {
        var parent = subcategory.ParentCategory();
        SelectedCategory = parent.FolderName(LocalizationManager.Instance.CurrentLanguage);
        SelectedCategoryEnum = parent;
        SelectedSubcategory = subcategory;
        // Both the enum and its localized name are set. This is what sets a built-in subcategory
        // apart from a user-defined subcategory under a built-in parent, where the enum stays
        // null.
        SelectedSubcategoryName = subcategory.FolderName(LocalizationManager.Instance.CurrentLanguage);
        SelectedCustomCategory = null;
        ShowNewFilesFilter = false;
        ShowNeedsReviewFilter = false;
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
    }

    private void SelectBuiltInCustomSubcategory(PDFCategory category, string subcategoryName)
    {
        SelectedCategory = category.FolderName(LocalizationManager.Instance.CurrentLanguage);
        SelectedCategoryEnum = category;
        SelectedSubcategory = null;
        // Only the name is set here and SelectedSubcategory stays null; this marks a user-defined
        // subcategory inside a built-in category.
        SelectedSubcategoryName = subcategoryName;
        SelectedCustomCategory = null;
        ShowNewFilesFilter = false;
        ShowNeedsReviewFilter = false;
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
    }

    private void SelectCustomCategory(string customCategoryName)
    {
        SelectedCategory = customCategoryName;
        SelectedCategoryEnum = null;
        SelectedSubcategory = null;
        SelectedSubcategoryName = null;
        SelectedCustomCategory = customCategoryName;
        ShowNewFilesFilter = false;
        ShowNeedsReviewFilter = false;
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
    }

    private void SelectCustomSubcategory(string subcategoryName, string parentCategoryName)
    {
        // For a custom subcategory, SelectedCategory and SelectedCustomCategory both hold the
        // parent name, and SelectedSubcategoryName holds the subcategory.
        SelectedCategory = parentCategoryName;
        SelectedCategoryEnum = null;
        SelectedSubcategory = null;
        SelectedSubcategoryName = subcategoryName;
        SelectedCustomCategory = parentCategoryName;
        ShowNewFilesFilter = false;
        ShowNeedsReviewFilter = false;
        UpdateCategorySelection();
        RaiseCategoryCountsChanged();
        RefreshFiles();
    }

    private void RefreshFiles()
    {
        // The filter runs once, and the same list feeds both Files and the card update, so the two
        // always show the same files in the same order.
        var filtered = FilterFiles().ToList();
        Files.Clear();
        foreach (var file in filtered) Files.Add(file);

        // Обновляем FileCards на основе filtered
        RefreshFileCards(filtered);
    }

    private void RefreshFileCards(List<PDFFileModel> filtered)
    {
        // Fast path: when the card IDs already match the filtered list position by position, the
        // cards are only updated, so the collection raises no add, remove or move events.
        var sameIds = FileCards.Count == filtered.Count;
        if (sameIds)
        {
            for (var i = 0; i < filtered.Count; i++)
            {
                if (FileCards[i].Id != filtered[i].Id)
                {
                    sameIds = false;
                    break;
                }
            }
        }

        if (sameIds)
        {
            for (var i = 0; i < filtered.Count; i++)
            {
                FileCards[i].UpdateModel(filtered[i]);
                FileCards[i].SetSelected(SelectedFileIds.Contains(filtered[i].Id));
            }
            RaiseCardsSetChanged();
            return;
        }

        // Состав карточек изменился: удаляем лишние, обновляем и переставляем существующие, добавляем новые.
        var filteredIds = new HashSet<Guid>(filtered.Select(f => f.Id));
        // Removal runs backwards, so each RemoveAt leaves the indexes still to be visited
        // unchanged.
        for (var i = FileCards.Count - 1; i >= 0; i--)
        {
            if (!filteredIds.Contains(FileCards[i].Id))
                FileCards.RemoveAt(i);
        }
        // This pass places each file at its position. For example, cards [A,B,C] and filtered
        // [C,A,D]: B is removed, leaving [A,C]; C is moved from 1 to 0, giving [C,A]; A is already
        // at 1; D gets a new card at 2.
        for (var i = 0; i < filtered.Count; i++)
        {
            var file = filtered[i];
            var existing = FileCards.FirstOrDefault(c => c.Id == file.Id);
            if (existing is not null)
            {
                existing.UpdateModel(file);
                existing.SetSelected(SelectedFileIds.Contains(file.Id));
                var currentIndex = FileCards.IndexOf(existing);
                if (currentIndex != i)
                    FileCards.Move(currentIndex, i);
            }
            else
            {
                // New cards pass their review, analysis and delete requests to the view model's
                // commands, using the card's File.
                var vm = new PDFOrganizerWindows.ViewModels.FileCardViewModel(file, _previewCache);
                vm.SetSelected(SelectedFileIds.Contains(file.Id));
                vm.SelectionChanged += OnCardSelectionChanged;
                vm.MarkReviewedRequested += (c) => MarkAsReviewedCommand.Execute(c.File);
                vm.AnalyzeRequested += (c) => AnalyzeSingleFileCommand.Execute(c.File);
                vm.DeleteRequested += (c) => DeleteFileCommand.Execute(c.File);
                FileCards.Insert(Math.Min(i, FileCards.Count), vm);
                // The thumbnail load is not awaited, so the image arrives in the background while
                // the rest of the list is updated.
                vm.LoadThumbnailAsync();
            }
        }
        RaiseCardsSetChanged();
    }

    private void RaiseCardsSetChanged()
    {
        // These properties depend on the card set, so they are raised after both the fast and the
        // slow path.
        OnPropertyChanged(nameof(ShowAIPanel));
        OnPropertyChanged(nameof(IsEmptyFiles));
        OnPropertyChanged(nameof(IsEmptyStateVisible));
        RaiseSelectionChanged();
    }
}
