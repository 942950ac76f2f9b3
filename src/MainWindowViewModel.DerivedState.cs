/*
 * Computes the bindable state of the main window from state kept by the class: localized labels,
 * scan and analysis flags with progress, sort-header glyphs, bulk-selection counts and the AI
 * provider indicator. These are getters with no backing fields, so helper methods such as
 * RaiseSelectionChanged and RaiseAiProviderStatusChanged send the change notifications for groups
 * of them. A drag-and-drop move matches the dropped paths against the library service's file list,
 * moves each file in turn through a category-specific move method, and then clears the selection
 * for the files that moved. RefreshAiStats updates the per-category statistics rows in place,
 * keeping the existing row objects and reordering them into enum order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;

namespace PDFOrganizerWindows
{
    public partial class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Each localized label calls LocalizationManager on every read, so a bound view shows a
        /// new language only after a change notification for that property name.
        /// </summary>
        public string LocalizedConfirmDelete => LocalizationManager.Instance.T("confirmDelete");

        public string LocalizedAddSubcategory => LocalizationManager.Instance.T("addSubcategory");

        public string LocalizedChangeIcon => LocalizationManager.Instance.T("changeIcon");

        public string LocalizedEnterEmoji => LocalizationManager.Instance.T("enterEmoji");

        public string LocalizedDeleteCategory => LocalizationManager.Instance.T("deleteCategory");

        public string LocalizedDeleteSubcategory => LocalizationManager.Instance.T("deleteSubcategory");

        public string LocalizedCategories => LocalizationManager.Instance.T("categories");

        public string LocalizedScanning => LocalizationManager.Instance.T("scanning");

        public string LocalizedAiAnalysisTitle => LocalizationManager.Instance.T("aiAnalysisTitle");

        public string LocalizedAiAnalysisDone => LocalizationManager.Instance.T("aiAnalysisDone");

        public string LocalizedAiFilesDistributed => LocalizationManager.Instance.T("aiFilesDistributed");

        public string LocalizedProcessingFiles => LocalizationManager.Instance.T("processingFiles");

        public string LocalizedDropToAddTitle => LocalizationManager.Instance.T("dropToAddTitle");

        public string LocalizedDropToAddHint => LocalizationManager.Instance.T("dropToAddHint");

        public string LocalizedDropFilesHint => LocalizationManager.Instance.T("dropFilesHint");

        public string LocalizedClose => LocalizationManager.Instance.T("close");

        public string LocalizedHelpTitle => LocalizationManager.Instance.T("helpTitle");

        public string LocalizedAppName => LocalizationManager.Instance.T("appName");

        /// <summary>
        /// Both flags come only from ScanState, so at most one of them is true at a time, and the
        /// two overlay properties follow them exactly.
        /// </summary>
        public bool IsScanning => ScanState == ScanState.Scanning;

        public bool IsAnalyzing => ScanState == ScanState.Analyzing;

        public bool ShowScanningOverlay => IsScanning;

        public bool ShowAnalysisOverlay => IsAnalyzing;

        /// <summary>
        /// FoundCount is passed as a format argument to the "found" text, so the label changes only
        /// when a notification is raised for ScanFoundLabel.
        /// </summary>
        public string ScanFoundLabel => LocalizationManager.Instance.T("found", FoundCount);

        public string AnalyzeProgressText => $"{AnalyzeProgress} / {AnalysisTotal}";

        /// <summary>Процент 0..100 за лентата на прогреса.</summary>
        public double AnalyzeProgressPercent
        {
            get
            {
                // Guards against dividing by zero before any total is known; for example, 3 of 12
                // gives 3 * 100.0 / 12 = 25.0.
                if (AnalysisTotal <= 0) return 0;
                return AnalyzeProgress * 100.0 / AnalysisTotal;
            }
        }

        /// <summary>
        /// OrganizeProgress is a pair: Done is shown as the number done and Total as the total.
        /// </summary>
        public string OrganizeProgressText => $"{OrganizeProgress.Done} / {OrganizeProgress.Total}";

        /// <summary>
        /// Both empty states need an empty Files list but differ by ScanState: Done means a scan
        /// found nothing and Idle means nothing has been scanned yet, so neither shows while
        /// scanning or analyzing.
        /// </summary>
        public bool IsEmptyFiles => Files.Count == 0 && ScanState == ScanState.Done;

        public bool IsEmptyStateVisible => Files.Count == 0 && ScanState == ScanState.Idle;

        /// <summary>
        /// Counts over the whole library list rather than the filtered Files, making a full pass on
        /// every read.
        /// </summary>
        public int NewFilesCount => _pdfLibraryService.Files.Count(f => f.IsNew);

        public int NeedsReviewCount => _pdfLibraryService.Files.Count(f => f.NeedsReview);

        /// <summary>Блокът Needs Review не се показва при 0.</summary>
        public bool ShowNeedsReviewNav => NeedsReviewCount > 0;

        /// <summary>
        /// All Files is highlighted only when that category is selected and neither the New nor the
        /// Needs Review filter is on.
        /// </summary>
        public bool NavAllFilesActive => SelectedCategory == "All Files" && !ShowNewFilesFilter && !ShowNeedsReviewFilter;

        public bool NavNewFilesActive => ShowNewFilesFilter;

        public bool NavNeedsReviewActive => ShowNeedsReviewFilter;

        /// <summary>
        /// Each sort header pairs one Asc and one Desc option; for example, with SortOption =
        /// NameDesc this returns the down arrow.
        /// </summary>
        public string SortNameGlyph
        {
            get
            {
                var isActive = SortOption is SortOption.NameAsc or SortOption.NameDesc;
                return GlyphFor(isActive, SortOption == SortOption.NameAsc);
            }
        }

        public string SortSizeGlyph
        {
            get
            {
                var isActive = SortOption is SortOption.SizeAsc or SortOption.SizeDesc;
                return GlyphFor(isActive, SortOption == SortOption.SizeAsc);
            }
        }

        public string SortDateGlyph
        {
            get
            {
                var isActive = SortOption is SortOption.DateAsc or SortOption.DateDesc;
                return GlyphFor(isActive, SortOption == SortOption.DateAsc);
            }
        }

        /// <summary>
        /// An inactive header shows the two-way arrow; with SizeDesc active, Size shows "↓" while
        /// Name and Date both show "↕".
        /// </summary>
        private static string GlyphFor(bool isActive, bool isAscending)
        {
            if (!isActive) return "↕";
            return isAscending ? "↑" : "↓";
        }

        // Bulk selection
        public int SelectedCount => SelectedFileIds.Count;
        /// <summary>
        /// Needs at least one selected id that matches a file in the visible Files; if a filter
        /// hides both of two selected files, SelectedCount is 2 but HasSelectedFiles is false.
        /// </summary>
        public bool HasSelectedFiles => SelectedFileIds.Count > 0 && Files.Any(f => SelectedFileIds.Contains(f.Id));
        public bool ShowDeleteSelected => HasSelectedFiles;
        public string DeleteSelectedLabel => LocalizationManager.Instance.T("deleteSelected", SelectedCount);

        /// <summary>
        /// Must run after every change to SelectedFileIds, because the four computed selection
        /// properties cannot notify on their own.
        /// </summary>
        public void RaiseSelectionChanged()
        {
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(HasSelectedFiles));
            OnPropertyChanged(nameof(ShowDeleteSelected));
            OnPropertyChanged(nameof(DeleteSelectedLabel));
        }

        /// <summary>
        /// Callback for a file card's selection toggle; it keeps SelectedFileIds in step with the
        /// card and refreshes the dependent labels.
        /// </summary>
        private void OnCardSelectionChanged(FileCardViewModel card, bool isSelected)
        {
            if (isSelected)
                SelectedFileIds.Add(card.Id);
            else
                SelectedFileIds.Remove(card.Id);

            RaiseSelectionChanged();
        }

        /// <summary>
        /// Изчиства избора за преместените файлове, за да не остават стари Guid-ове в SelectedFileIds.
        /// </summary>
        private void ClearSelectionForFiles(IEnumerable<PDFFileModel> movedFiles)
        {
            // A null sequence does nothing, and null entries are skipped below.
            if (movedFiles is null) return;

            // Clears selection in three places: the model's IsSelected, the id set, and further
            // down the separate card objects that represent the same files.
            var movedIds = new HashSet<Guid>();
            foreach (var file in movedFiles)
            {
                if (file is null) continue;
                movedIds.Add(file.Id);
                file.IsSelected = false;
                SelectedFileIds.Remove(file.Id);
            }

            // When no file was non-null, it returns before sending any notification.
            if (movedIds.Count == 0) return;

            // Cards are matched by Id, so a card whose file moved has its visual selection cleared
            // as well.
            foreach (var card in FileCards)
            {
                if (movedIds.Contains(card.Id))
                    card.SetSelected(false);
            }

            RaiseSelectionChanged();
        }

        // AI indicator. Конфигурирано (има key) = зелено, липсващ ключ = жълто, None = сиво.
        public bool ShowAIProviderStatus => ActiveAIProviderEnum != AIProvider.None;

        /// <summary>
        /// A key made only of whitespace counts as missing, and None or any other value is never
        /// configured.
        /// </summary>
        public bool IsAIProviderConfigured => ActiveAIProviderEnum switch
        {
            AIProvider.OpenAI => !string.IsNullOrWhiteSpace(OpenAIKey),
            AIProvider.Gemini => !string.IsNullOrWhiteSpace(GeminiKey),
            AIProvider.OpenRouter => !string.IsNullOrWhiteSpace(OpenRouterKey),
            _ => false
        };

        /// <summary>
        /// None is grey, a provider without a key is the missing-key colour, and any enum value not
        /// listed falls back to the connected colour.
        /// </summary>
        public string AIProviderStatusColor => ActiveAIProviderEnum switch
        {
            AIProvider.OpenAI => string.IsNullOrWhiteSpace(OpenAIKey) ? MissingKeyColor : ConnectedColor,
            AIProvider.Gemini => string.IsNullOrWhiteSpace(GeminiKey) ? MissingKeyColor : ConnectedColor,
            AIProvider.OpenRouter => string.IsNullOrWhiteSpace(OpenRouterKey) ? MissingKeyColor : ConnectedColor,
            AIProvider.None => NeutralColor,
            _ => ConnectedColor
        };

        public string ActiveAIProviderEmoji => ActiveAIProviderEnum switch
        {
            AIProvider.OpenAI => "🤖",
            AIProvider.Gemini => "✨",
            AIProvider.OpenRouter => "🌐",
            _ => "🔤",
        };

        /// <summary>
        /// Each named provider shows either the connected text or the key-missing text; None and
        /// any other value show the local-provider text instead.
        /// </summary>
        public string AiProviderStatusLine => ActiveAIProviderEnum switch
        {
            AIProvider.OpenAI => HasOpenAiKey
                ? $"{ActiveAIProviderEmoji} {ActiveAIProvider} {LocalizationManager.Instance.T("aiConnected")}"
                : $"{ActiveAIProviderEmoji} {ActiveAIProvider} — {LocalizationManager.Instance.T("keyMissing")}",
            AIProvider.Gemini => HasGeminiKey
                ? $"{ActiveAIProviderEmoji} {ActiveAIProvider} {LocalizationManager.Instance.T("aiConnected")}"
                : $"{ActiveAIProviderEmoji} {ActiveAIProvider} — {LocalizationManager.Instance.T("keyMissing")}",
            AIProvider.OpenRouter => HasOpenRouterKey
                ? $"{ActiveAIProviderEmoji} {ActiveAIProvider} {LocalizationManager.Instance.T("aiConnected")}"
                : $"{ActiveAIProviderEmoji} {ActiveAIProvider} — {LocalizationManager.Instance.T("keyMissing")}",
            _ => ActiveAIProviderEmoji + " " + LocalizationManager.Instance.T("localProvider")
        };

        /// <summary>
        /// Same whitespace rule as IsAIProviderConfigured, used only by AiProviderStatusLine.
        /// </summary>
        private bool HasOpenAiKey => !string.IsNullOrWhiteSpace(OpenAIKey);
        private bool HasGeminiKey => !string.IsNullOrWhiteSpace(GeminiKey);
        private bool HasOpenRouterKey => !string.IsNullOrWhiteSpace(OpenRouterKey);

        /// <summary>
        /// Raises the four status properties; ActiveAIProviderEmoji is not among them.
        /// </summary>
        private void RaiseAiProviderStatusChanged()
        {
            OnPropertyChanged(nameof(ShowAIProviderStatus));
            OnPropertyChanged(nameof(IsAIProviderConfigured));
            OnPropertyChanged(nameof(AIProviderStatusColor));
            OnPropertyChanged(nameof(AiProviderStatusLine));
        }

        /// <summary>Връща ключа за AIProvider; за None → празен string.</summary>
        private string ProviderApiKey(AIProvider provider) => provider switch
        {
            AIProvider.OpenAI => OpenAIKey ?? string.Empty,
            AIProvider.Gemini => GeminiKey ?? string.Empty,
            AIProvider.OpenRouter => OpenRouterKey ?? string.Empty,
            _ => string.Empty
        };

        /// <summary>
        /// Keeps ExpandedCategories in step with node.IsExpanded by adding or removing the node's
        /// CategoryId on each toggle.
        /// </summary>
        [RelayCommand]
        private void ToggleCategoryExpansion(CategoryNode node)
        {
            if (node is null) return;
            node.IsExpanded = !node.IsExpanded;

            if (node.IsExpanded)
                ExpandedCategories.Add(node.CategoryId);
            else
                ExpandedCategories.Remove(node.CategoryId);
        }

        /// <summary>
        /// Премества пуснатите файлове в категорията на node; връща броя на преместените.
        /// </summary>
        public async Task<int> MoveDroppedFilesToCategoryAsync(
            IEnumerable<string> filePaths,
            CategoryNode node)
        {
            // A null node moves nothing and returns 0.
            if (node is null) return 0;

            var resolved = new List<PDFFileModel>();
            // Paths are matched to library files ignoring case, and unknown paths are dropped; a
            // path listed twice resolves to the same file twice.
            foreach (var path in filePaths)
            {
                var file = _pdfLibraryService.Files.FirstOrDefault(f =>
                    string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
                if (file is not null) resolved.Add(file);
            }

            var count = 0;
            var moved = new List<PDFFileModel>();
            // Moves run one after another, and only moves that report success are counted and have
            // their selection cleared.
            foreach (var file in resolved)
            {
                if (await MoveDroppedFileToNodeAsync(file, node))
                {
                    count++;
                    moved.Add(file);
                }
            }

            // Selection is cleared only for files that actually moved, so files that failed to
            // move stay selected.
            if (count > 0)
                ClearSelectionForFiles(moved);

            return count;
        }

        /// <summary>
        /// Премества пуснатите файлове в категорията от AI статистиката (без Other); връща броя на преместените.
        /// </summary>
        public async Task<int> MoveDroppedFilesToAiCategoryAsync(
            IEnumerable<string> filePaths,
            CategoryStatItem stat)
        {
            // The Other row never accepts drops: dropping onto it moves nothing and returns 0.
            if (stat is null || stat.Category == PDFCategory.Other) return 0;

            var resolved = new List<PDFFileModel>();
            foreach (var path in filePaths)
            {
                // Same case-insensitive path matching as the category-tree drop.
                var file = _pdfLibraryService.Files.FirstOrDefault(f =>
                    string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
                if (file is not null) resolved.Add(file);
            }

            var count = 0;
            var moved = new List<PDFFileModel>();
            foreach (var file in resolved)
            {
                // The move goes straight to the row's PDFCategory, with no subcategory.
                if (await MoveFileAsync(file, stat.Category))
                {
                    count++;
                    moved.Add(file);
                }
            }

            if (count > 0)
                ClearSelectionForFiles(moved);

            return count;
        }

        /// <summary>
        /// Picks a move method from the node's shape: built-in nodes are decoded from CategoryId,
        /// and custom nodes from Name compared with CustomCategoryName.
        /// </summary>
        private async Task<bool> MoveDroppedFileToNodeAsync(PDFFileModel file, CategoryNode node)
        {
            if (node.IsBuiltIn)
            {
                // For an id like "X_Y" with the underscore after the first character, X must parse
                // as a PDFCategory and Y as a PDFSubcategory before moving to that subcategory; if
                // either fails, the whole id is tried next.
                var underscoreIndex = node.CategoryId.IndexOf('_');
                if (underscoreIndex > 0 && Enum.TryParse<PDFCategory>(node.CategoryId.Substring(0, underscoreIndex), out _))
                {
                    var suffix = node.CategoryId.Substring(underscoreIndex + 1);
                    if (Enum.TryParse<PDFSubcategory>(suffix, out var sub))
                        return await MoveFileAsync(file, sub);
                }

                // An id that parses as a PDFCategory moves the file to that top-level category.
                if (Enum.TryParse<PDFCategory>(node.CategoryId, out var cat))
                    return await MoveFileAsync(file, cat);

                // A custom subcategory under a built-in parent: the prefix is removed to get the
                // name, and a parent of Other is refused.
                if (node.ParentCategoryId is not null &&
                    node.CategoryId.StartsWith(CategoryNode.CustomSubcategoryIdPrefix))
                {
                    var customName = node.CategoryId.Substring(CategoryNode.CustomSubcategoryIdPrefix.Length);
                    if (Enum.TryParse<PDFCategory>(node.ParentCategoryId, out var parentCat) &&
                        parentCat != PDFCategory.Other)
                        return await MoveFileToBuiltInCustomSubcategoryAsync(file, customName, parentCat);
                }

                // A built-in node that matches none of the three id forms moves nothing.
                return false;
            }

            // A custom node whose Name equals CustomCategoryName, ignoring case, is the custom
            // category itself.
            if (node.CustomCategoryName is not null &&
                string.Equals(node.Name, node.CustomCategoryName, StringComparison.OrdinalIgnoreCase))
            {
                return await MoveToCustomCategoryAsync(file, node.Name);
            }

            // Otherwise the node is taken as a subcategory named Name inside the custom category.
            if (node.CustomCategoryName is not null
                && await MoveToCustomSubcategoryAsync(file, node.Name, node.CustomCategoryName))
            {
                return true;
            }

            return false;
        }

        // ------------------------------------------------------------------
        // Вътрешно влачене на файлове
        // ------------------------------------------------------------------
        public bool HasInternalDrag => _internalDragPaths.Count > 0;

        /// <summary>
        /// Копие на пътищата на файловете при текущото вътрешно влачене.
        /// </summary>
        public List<string> InternalDragPaths => _internalDragPaths.ToList();

        /// <summary>
        /// Replaces any earlier drag paths and skips null or blank entries, so HasInternalDrag is
        /// true only if at least one path is kept.
        /// </summary>
        public void BeginInternalDrag(IEnumerable<string> paths)
        {
            _internalDragPaths.Clear();
            foreach (var path in paths)
            {
                if (!string.IsNullOrWhiteSpace(path))
                    _internalDragPaths.Add(path);
            }
        }

        /// <summary>
        /// При дърпане на файл, ако е в SelectedFileIds, включва цялата избрана група.
        /// </summary>
        public List<string> GetDragPathsForFile(PDFFileModel? file)
        {
            // The dragged file always comes first; if it is selected, the other selected files
            // follow in library order, otherwise it travels alone.
            var result = new List<string>();
            if (file is null) return result;
            result.Add(file.Path);

            if (SelectedFileIds.Contains(file.Id))
            {
                // Добавя останалите избрани файлове; самият файл вече е в result.
                foreach (var f in _pdfLibraryService.Files)
                {
                    if (f.Id != file.Id && SelectedFileIds.Contains(f.Id))
                        result.Add(f.Path);
                }
            }

            return result;
        }

        /// <summary>
        /// Clearing the paths makes HasInternalDrag false until the next BeginInternalDrag.
        /// </summary>
        public void EndInternalDrag() => _internalDragPaths.Clear();

        // ------------------------------------------------------------------
        // AI analysis panel
        // ------------------------------------------------------------------
        private void RefreshAiStats()
        {
            // The total is the whole library count and is given to every row as its denominator.
            var total = _pdfLibraryService.Files.Count;
            var language = LocalizationManager.Instance.CurrentLanguage;

            // One row per PDFCategory except Other, in enum order; the display name is indexed by
            // the numeric value of CurrentLanguage, so the AllFolderNames arrays must follow that
            // enum's order.
            var desired = Enum.GetValues<PDFCategory>()
                .Where(cat => cat != PDFCategory.Other)
                .Select(cat =>
                {
                    // A category with no entry gets count 0, because TryGetValue leaves the
                    // default when the key is missing.
                    _categoryCounts.TryGetValue(cat, out var count);
                    return new CategoryStatItem(
                        cat.FolderName(language),
                        cat.Emoji(),
                        count,
                        cat.ColorHex(),
                        total,
                        cat);
                })
                .ToList();

            // Махам редове, които вече не са в desired
            // A row is kept by category and name, so after a language change it is built again
            // with the new name.
            var desiredCats = new HashSet<(PDFCategory, string)>(desired.Select(s => (s.Category, s.Name)));
            // Walks backwards so that RemoveAt does not shift rows that have not been checked yet.
            for (var i = AiCategoryStats.Count - 1; i >= 0; i--)
            {
                if (!desiredCats.Contains((AiCategoryStats[i].Category, AiCategoryStats[i].Name)))
                    AiCategoryStats.RemoveAt(i);
            }

            // Вмъква/актуализира, така че desired[i] да е на позиция i в AiCategoryStats.
            for (var i = 0; i < desired.Count; i++)
            {
                var incoming = desired[i];
                var existing = AiCategoryStats.FirstOrDefault(s => s.Category == incoming.Category);

                if (existing is null)
                {
                    // A new row is inserted at i, so earlier rows are already in their final
                    // places.
                    AiCategoryStats.Insert(i, incoming);
                    continue;
                }

                // Only the counts are copied onto the existing row; its object and its other
                // fields stay as they were, so bindings to the row remain valid.
                existing.TotalFiles = incoming.TotalFiles;
                existing.Count = incoming.Count;

                // Премества реда, ако позицията не съвпада.
                var currentIndex = AiCategoryStats.IndexOf(existing);
                // Moves the row when it is out of place; for example, a row found at index 3 while
                // i is 1 is removed and reinserted at index 1.
                if (currentIndex != i)
                {
                    AiCategoryStats.RemoveAt(currentIndex);
                    AiCategoryStats.Insert(i, existing);
                }
            }
        }
    }
}
