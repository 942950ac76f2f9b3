/*
 * Builds the panel's summary of the file set. UpdateStats takes one snapshot of the file sequence
 * and derives the total and analysed counts and a completion flag. It then rebuilds one
 * CategoryStatItem per category except Other, each with its count and its share of all files. The
 * other methods only store state pushed in by the caller, so the stats stay stale until
 * UpdateStats is called again after the files change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows.ViewModels
{
    /// <summary>
    /// ViewModel for AIPanelView - AI features panel
    /// </summary>
    public partial class AIPanelViewModel : ObservableObject
    {
        /// <summary>
        /// Kept as a sequence and enumerated again on every UpdateStats call, so changes to the
        /// underlying collection appear only on the next call; it may be null.
        /// </summary>
        private readonly IEnumerable<PDFFileModel>? _files;

        // Analysis Progress
        [ObservableProperty]
        private int _totalFiles;

        [ObservableProperty]
        private int _analyzedFiles;

        [ObservableProperty]
        private bool _isAnalysisComplete;

        [ObservableProperty]
        private bool _isProcessing;

        [ObservableProperty]
        private int _progress;

        // Category Stats
        [ObservableProperty]
        private ObservableCollection<CategoryStatItem> _categoryStats = new();

        // AI Provider
        [ObservableProperty]
        private string _aiProviderName = "None";

        // Status
        [ObservableProperty]
        private string _statusMessage = string.Empty;

        public AIPanelViewModel(IEnumerable<PDFFileModel>? files, string aiProvider = "None")
        {
            _files = files;
            // Assigns the backing field directly, so no change notification is raised, which is
            // harmless because nothing can be bound during construction.
            _aiProviderName = aiProvider;
            // Fills the stats at once so a newly created panel shows counts without a separate
            // call.
            UpdateStats();
        }

        /// <summary>
        /// Update statistics from current files
        /// </summary>
        public void UpdateStats()
        {
            // Materialising once means every count below comes from the same snapshot; a null
            // sequence yields an empty list and zero totals.
            var fileList = _files?.ToList() ?? new List<PDFFileModel>();
            TotalFiles = fileList.Count;
            AnalyzedFiles = fileList.Count(f => f.IsAnalyzed);
            // Requires at least one file: 0 of 0 reads as not complete, while 5 of 5 does.
            IsAnalysisComplete = AnalyzedFiles == TotalFiles && TotalFiles > 0;

            // Calculate category stats
            var categories = Enum.GetValues<PDFCategory>()
                .Where(c => c != PDFCategory.Other);

            var stats = new List<CategoryStatItem>();

            // Other is excluded by the filter above, so it never gets its own row.
            foreach (var cat in categories)
            {
                // Files with a custom category name are not counted under their enum category, so
                // the per-category counts can add up to less than TotalFiles.
                var count = fileList.Count(f => f.Category == cat && f.CustomCategoryName == null);
                var emoji = cat.Emoji();
                // Any category without an entry here gets the default colour.
                var color = cat switch
                {
                    PDFCategory.Finance => "#4CAF50",
                    PDFCategory.Legal => "#2196F3",
                    PDFCategory.Medical => "#F44336",
                    PDFCategory.Education => "#9C27B0",
                    PDFCategory.Personal => "#FF9800",
                    PDFCategory.Work => "#00BCD4",
                    PDFCategory.Travel => "#009688",
                    PDFCategory.Tech => "#795548",
                    PDFCategory.Insurance => "#FFC107",
                    _ => "#757575"
                };

                // The denominator is all files, including custom-named and Other ones, so each
                // share is a fraction of the whole set.
                stats.Add(new CategoryStatItem(
                    cat.FolderName(),
                    emoji,
                    count,
                    color,
                    fileList.Count,
                    cat));
            }

            // Update observable collection
            CategoryStats.Clear();
            // The same collection instance is cleared and refilled rather than replaced, so views
            // bound to CategoryStats stay attached and see a reset followed by one add per item.
            foreach (var stat in stats)
            {
                CategoryStats.Add(stat);
            }
        }

        /// <summary>
        /// Set processing state
        /// </summary>
        public void SetProcessing(bool isProcessing, string message = "")
        {
            IsProcessing = isProcessing;
            // The default empty message clears any earlier status text.
            StatusMessage = message;
        }

        /// <summary>
        /// Update progress
        /// </summary>
        public void UpdateProgress(int progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Set AI provider
        /// </summary>
        public void SetProvider(string provider)
        {
            AiProviderName = provider;
        }
    }

    /// <summary>
    /// Category statistics item for display
    /// </summary>
    public class CategoryStatItem : ObservableObject
    {
        private int _count;
        private double _progressValue;

        public string Name { get; }
        public string Emoji { get; }
        public string Color { get; }
        public PDFCategory Category { get; }

        public int Count
        {
            get => _count;
            set
            {
                SetProperty(ref _count, value);
                // Recomputed from the current TotalFiles on every Count change: 3 of 12 files
                // gives 25, and a total of 0 gives 0 instead of dividing by zero. Changing
                // TotalFiles alone does not recompute it.
                ProgressValue = TotalFiles > 0 ? (double)_count / TotalFiles * 100 : 0;
            }
        }

        public double ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        public int TotalFiles { get; set; }

        public CategoryStatItem(string name, string emoji, int count, string color, int totalFiles = 1, PDFCategory category = PDFCategory.Other)
        {
            Name = name;
            Emoji = emoji;
            Color = color;
            Category = category;
            // TotalFiles must be set before Count, because the Count setter computes the share
            // from it.
            TotalFiles = totalFiles;
            Count = count;
        }
    }
}
