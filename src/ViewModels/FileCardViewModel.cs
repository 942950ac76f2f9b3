/*
 * Wraps one PDFFileModel as a card. Pass-through properties expose the model's fields, and
 * commands either act on the file path directly or raise events for an owner to handle. A
 * thumbnail is loaded from the preview cache, with decoding done off the UI thread. When a rescan
 * produces a new model, UpdateModel swaps it into the same instance, re-raises change
 * notifications for every derived property and reloads the thumbnail only if the path changed. The
 * constructor starts no load, so the first LoadThumbnailAsync call must come from outside.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows.ViewModels
{
    public partial class FileCardViewModel : ObservableObject
    {
        private readonly PreviewCacheService? _previewCache;
        private Bitmap? _thumbnail;
        /// <summary>
        /// Path the current thumbnail belongs to, compared case-insensitively to decide whether a
        /// new model needs a new thumbnail.
        /// </summary>
        private string _loadedPath;

        public FileCardViewModel(PDFFileModel file, PreviewCacheService? previewCache)
        {
            File = file;
            _previewCache = previewCache;
            _loadedPath = file.Path;
        }

        public PDFFileModel File { get; private set; }

        /// <summary>
        /// Called when the underlying file was rescanned. Reuses this view model instance instead of replacing it in the ItemsControl.
        /// </summary>
        public void UpdateModel(PDFFileModel file)
        {
            bool pathChanged = !string.Equals(_loadedPath, file.Path, StringComparison.OrdinalIgnoreCase);

            // The pass-through properties read File, so replacing it changes them all without any
            // notification; each is announced by hand below, and a new derived property needs its
            // own line there or its binding goes stale.
            File = file;

            if (pathChanged)
            {
                // Clears the old image first so the card never shows the previous file's thumbnail
                // while the new one loads; the old image is disposed.
                var previous = Thumbnail;
                Thumbnail = null;
                previous?.Dispose();
                _loadedPath = file.Path;
                // Started without awaiting; LoadThumbnailAsync catches its own failures, so the
                // discarded task raises nothing.
                _ = LoadThumbnailAsync();
            }

            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(Size));
            OnPropertyChanged(nameof(Date));
            OnPropertyChanged(nameof(IsNew));
            OnPropertyChanged(nameof(NeedsReview));
            OnPropertyChanged(nameof(Id));
            OnPropertyChanged(nameof(Path));
            OnPropertyChanged(nameof(CategoryColor));
            OnPropertyChanged(nameof(CategoryEmoji));
            OnPropertyChanged(nameof(CategoryLabel));
            OnPropertyChanged(nameof(CategoryBadgeText));
            OnPropertyChanged(nameof(SubcategoryLabel));
            OnPropertyChanged(nameof(HasSubcategory));
            OnPropertyChanged(nameof(SourceGlyph));
            // The localized labels are announced as well, so bindings read them again from
            // LocalizationManager on each update.
            OnPropertyChanged(nameof(LocalizedOpen));
            OnPropertyChanged(nameof(LocalizedShowInExplorer));
            OnPropertyChanged(nameof(LocalizedMarkAsReviewed));
            OnPropertyChanged(nameof(LocalizedAnalyze));
            OnPropertyChanged(nameof(LocalizedDelete));
        }

        public string Name => File.Name;
        public string DisplayName => File.DisplayName;
        public string Size => File.Size;
        public string Date => File.Date;
        public bool IsNew => File.IsNew;
        public bool NeedsReview => File.NeedsReview;
        public Guid Id => File.Id;
        public string Path => File.Path;
        public string CategoryColor => File.CategoryColor;
        public string CategoryEmoji => File.CategoryEmoji;
        public string CategoryLabel => File.CategoryLabel;
        public string CategoryBadgeText => $"{CategoryEmoji} {CategoryLabel}";
        public string SubcategoryLabel => File.SubcategoryLabel;
        /// <summary>
        /// A whitespace-only label counts as no subcategory.
        /// </summary>
        public bool HasSubcategory => !string.IsNullOrWhiteSpace(SubcategoryLabel);
        public string SourceGlyph => File.ClassificationGlyph;
        public Bitmap? Thumbnail
        {
            get => _thumbnail;
            private set => SetProperty(ref _thumbnail, value);
        }

        public async Task LoadThumbnailAsync()
        {
            // Without a cache there is nothing to load, and Thumbnail stays as it is.
            if (_previewCache == null) return;

            // Captured before the awaits so the result can be checked against the file that was
            // current when the load began.
            var sourcePath = File.Path;

            try
            {
                var cachePath = await _previewCache.GetCachedThumbnailAsync(sourcePath);
                if (string.IsNullOrEmpty(cachePath) || !System.IO.File.Exists(cachePath)) return;

                // Decoding runs on the thread pool; an unreadable image file gives null rather
                // than an exception.
                var bitmap = await Task.Run(() =>
                {
                    try
                    {
                        return new Bitmap(cachePath);
                    }
                    catch
                    {
                        return null;
                    }
                });

                // If UpdateModel switched to another path in the meantime, this late result is
                // disposed so it cannot overwrite the newer file's thumbnail; a replaced one is
                // disposed too.
                if (bitmap != null && string.Equals(File.Path, sourcePath, StringComparison.OrdinalIgnoreCase))
                {
                    var previous = Thumbnail;
                    Thumbnail = bitmap;
                    previous?.Dispose();
                }
                else
                {
                    bitmap?.Dispose();
                }
            }
            catch
            {
                // Silently fail - no thumbnail
            }
        }

        /// <summary>
        /// Raised by the commands below for an owner to act on; the bool carries the new selection
        /// state.
        /// </summary>
        public event Action<FileCardViewModel, bool>? SelectionChanged;
        public event Action<FileCardViewModel>? MarkReviewedRequested;
        public event Action<FileCardViewModel>? AnalyzeRequested;
        public event Action<FileCardViewModel>? DeleteRequested;

        public string LocalizedOpen => LocalizationManager.Instance.T("open");
        public string LocalizedShowInExplorer => LocalizationManager.Instance.T("showInExplorer");
        public string LocalizedMarkAsReviewed => LocalizationManager.Instance.T("markAsReviewed");
        public string LocalizedAnalyze => LocalizationManager.Instance.T("classify");
        public string LocalizedDelete => LocalizationManager.Instance.T("delete");

        /// <summary>
        /// Unlike SetSelected, this raises SelectionChanged, so an owner can set selection through
        /// SetSelected without being notified back.
        /// </summary>
        [RelayCommand]
        private void ToggleSelection()
        {
            IsSelected = !IsSelected;
            SelectionChanged?.Invoke(this, IsSelected);
        }

        [RelayCommand]
        private void Open()
        {
            FileOperationsService.OpenFile(File.Path);
        }

        [RelayCommand]
        private void ShowInExplorer()
        {
            FileOperationsService.OpenInExplorer(File.Path);
        }

        /// <summary>
        /// Only raises the event; with no subscriber the command does nothing.
        /// </summary>
        [RelayCommand]
        private void MarkAsReviewed()
        {
            MarkReviewedRequested?.Invoke(this);
        }

        [RelayCommand]
        private void Analyze()
        {
            AnalyzeRequested?.Invoke(this);
        }

        [RelayCommand]
        private void Delete()
        {
            DeleteRequested?.Invoke(this);
        }

        public void SetSelected(bool value)
        {
            IsSelected = value;
        }

        [ObservableProperty]
        private bool _isSelected;
    }
}
