using Avalonia.Controls;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using Avalonia.Threading;
using PDFOrganizerWindows.Helpers;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows
{
    /// <summary>
    /// Represents the main window's view model, implementing the MVVM pattern for a PDF organizing application.
    /// Handles user commands for organizing, scanning, AI processing, and file management, while exposing bindable properties and collections for the UI.
    /// Orchestrates asynchronous operations, manages cancellation, and updates UI state in response to command execution and property changes.
    /// </summary>
    public partial class MainWindowViewModel : ObservableObject
    {
        [ObservableProperty]
        private string _destinationPath;

        [ObservableProperty]
        private string _selectedCategory;

        [ObservableProperty]
        private string _statusMessage;

        [ObservableProperty]
        private string _searchQuery;

        [ObservableProperty]
        private string _activeAIProvider;

        [ObservableProperty]
        private string _selectedAIConfig;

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

        [ObservableProperty]
        private (int, int) _organizeProgress;

        [ObservableProperty]
        private string? _toastMessage;

        [ObservableProperty]
        private string _openAIKey;

        [ObservableProperty]
        private string _geminiKey;

        [ObservableProperty]
        private string _openRouterKey;

        [ObservableProperty]
        private string _openRouterModel;

        [ObservableProperty]
        private AIProvider _activeAIProviderEnum;

        [ObservableProperty]
        private bool _isOpenAIValidated;

        [ObservableProperty]
        private bool _isGeminiValidated;

        [ObservableProperty]
        private bool _isOpenRouterValidated;

        [ObservableProperty]
        private string _openAIValidationStatus;

        [ObservableProperty]
        private string _geminiValidationStatus;

        [ObservableProperty]
        private string _openRouterValidationStatus;

        [ObservableProperty]
        private bool _showNewFilesFilter;

        [ObservableProperty]
        private bool _showNeedsReviewFilter;

        [ObservableProperty]
        private bool _isScanAllSelected;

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
        private HashSet<string> _expandedCategories;
    }
}
