/*
 * Holds part of the main view-model's observable fields and the generated change hooks that run
 * when scan state, progress, filters, sort order, theme or AI settings change. Each hook does one
 * of three things: re-raises notifications for derived properties the views bind to, writes the
 * new value into `_settingsStore`, or calls `RefreshFiles` so the list matches the current
 * category, search, filters and sort. The three scan-target flags behave as a radio group.
 * Choosing an AI provider passes that provider's key to `_aiProviderService`.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// The derived flags depend on scan state, so each one is re-raised for its bindings. Only the
    /// overlay matching the state gets opacity 1.
    /// </summary>
    partial void OnScanStateChanged(ScanState value)
    {
        OnPropertyChanged(nameof(ShowAIPanel));
        OnPropertyChanged(nameof(IsScanning));
        OnPropertyChanged(nameof(IsAnalyzing));
        OnPropertyChanged(nameof(ShowScanningOverlay));
        OnPropertyChanged(nameof(ShowAnalysisOverlay));
        ScanOverlayOpacity = value == ScanState.Scanning ? 1 : 0;
        AnalysisOverlayOpacity = value == ScanState.Analyzing ? 1 : 0;
    }

    partial void OnAnalyzeProgressChanged(int value)
    {
        OnPropertyChanged(nameof(AnalyzeProgressText));
        OnPropertyChanged(nameof(AnalyzeProgressPercent));
        // When `AnalysisTotal` is 0 the ratio is 0, which avoids a division by zero. Example:
        // progress 3 of 8 gives 0.375, which falls in the second quarter and shows the category
        // message.
        var ratio = AnalysisTotal > 0 ? (double)value / AnalysisTotal : 0d;
        var loc = LocalizationManager.Instance;
        if (ratio < 0.25)
            AnalysisMessage = loc.T("aiMsgRead");
        else if (ratio < 0.5)
            AnalysisMessage = loc.T("aiMsgCategory");
        else if (ratio < 0.75)
            AnalysisMessage = loc.T("aiMsgKeywords");
        else
            AnalysisMessage = loc.T("aiMsgAlmost");
    }

    partial void OnScanRootChanged(string value)
    {
        OnPropertyChanged(nameof(ScanRootDisplay));
    }

    partial void OnSelectedCategoryChanged(string value)
    {
        RefreshFiles();
    }

    partial void OnSearchQueryChanged(string? value)
    {
        RefreshFiles();
    }

    partial void OnIsOrganizingChanged(bool value)
    {
        OrganizeOverlayOpacity = value ? 1 : 0;
    }

    partial void OnOrganizeProgressChanged((int Done, int Total) value)
    {
        OnPropertyChanged(nameof(OrganizeProgressText));
    }

    /// <summary>
    /// Each key is saved to the settings store on every change, and then provider status is
    /// re-raised.
    /// </summary>
    partial void OnOpenAIKeyChanged(string value)
    {
        _settingsStore.OpenAiKey = value;
        RaiseAiProviderStatusChanged();
    }

    partial void OnGeminiKeyChanged(string value)
    {
        _settingsStore.GeminiKey = value;
        RaiseAiProviderStatusChanged();
    }

    partial void OnOpenRouterKeyChanged(string value)
    {
        _settingsStore.OpenRouterKey = value;
        RaiseAiProviderStatusChanged();
    }

    partial void OnOpenRouterModelChanged(string value)
    {
        _settingsStore.OpenRouterModel = value;
    }

    /// <summary>
    /// Saves the provider, mirrors its display name into the string property, and reconfigures the
    /// service with that provider's key.
    /// </summary>
    partial void OnActiveAIProviderEnumChanged(AIProvider value)
    {
        _settingsStore.ActiveProvider = value;
        ActiveAIProvider = value.DisplayName();
        _aiProviderService.SetProvider(value, ProviderApiKey(value));
        RaiseAiProviderStatusChanged();
    }

    /// <summary>
    /// Toggling a filter re-filters the list and updates the navigation selection.
    /// </summary>
    partial void OnShowNewFilesFilterChanged(bool value)
    {
        RefreshFiles();
        RaiseNavSelectionChanged();
    }

    partial void OnShowNeedsReviewFilterChanged(bool value)
    {
        RefreshFiles();
        RaiseNavSelectionChanged();
    }

    /// <summary>
    /// Setting a target true clears the other two. Their handlers receive false and return early,
    /// so the clearing does not cascade. Example: choosing Fixed while All is true sets All to
    /// false, and All's handler stops.
    /// </summary>
    partial void OnIsScanAllSelectedChanged(bool value)
    {
        if (!value) return;
        IsScanFixedSelected = false;
        IsScanRemovableSelected = false;
    }

    partial void OnIsScanFixedSelectedChanged(bool value)
    {
        if (!value) return;
        IsScanAllSelected = false;
        IsScanRemovableSelected = false;
    }

    partial void OnIsScanRemovableSelectedChanged(bool value)
    {
        if (!value) return;
        IsScanAllSelected = false;
        IsScanFixedSelected = false;
    }

    /// <summary>
    /// Re-sorts the list and refreshes the glyphs on the three sort buttons.
    /// </summary>
    partial void OnSortOptionChanged(SortOption value)
    {
        RefreshFiles();
        OnPropertyChanged(nameof(SortNameGlyph));
        OnPropertyChanged(nameof(SortSizeGlyph));
        OnPropertyChanged(nameof(SortDateGlyph));
    }

    /// <summary>
    /// Saves the theme, updates root classes, then restyles every open window.
    /// </summary>
    partial void OnThemeModeChanged(ThemeMode value)
    {
        _settingsStore.Theme = value;
        OnPropertyChanged(nameof(IsLightTheme));
        OnPropertyChanged(nameof(ThemeButtonGlyph));
        UpdateRootClasses();
        ApplyThemeToAllWindows();
    }

    partial void OnFoundCountChanged(int value)
    {
        OnPropertyChanged(nameof(ScanFoundLabel));
    }
}
