/*
 * Wraps one plugin export validation result for binding, and every display property reads straight
 * from the wrapped result on each call. Title and category comparisons become display strings that
 * stay empty when things match, so the view can leave them blank. A new result is swapped in
 * through Update, which raises one change notice covering all properties at once.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.ViewModels;

/// <summary>
/// Exposes a single <see cref="PluginExportValidationResult"/> as a bindable
/// object with derived properties for UI rendering.
/// </summary>
public partial class PluginExportValidationViewModel : ViewModelBase
{
    /// <summary>
    /// Not readonly because Update replaces it, and since no getter caches anything, nothing goes
    /// stale after a swap.
    /// </summary>
    private PluginExportValidationResult _result;

    public PluginExportValidationViewModel(PluginExportValidationResult result)
    {
        _result = result;
    }

    public PluginExportValidationResult Result => _result;

    public string ReferenceFile => _result.ReferenceFile;
    public string OurNewTitle => _result.OurNewTitle;
    public string TheirNewTitle => _result.TheirNewTitle;
    public bool TitleMatches => _result.TitleMatches;

    /// <summary>
    /// True when the two extracted titles differ (ignoring surrounding
    /// whitespace and case). Used to decide whether to highlight the plugin
    /// title row in orange — identical titles are shown plainly because
    /// there's nothing to gain from flagging them.
    /// </summary>
    public bool TitlesDifferSubstantially =>
        !string.Equals(
            OurNewTitle?.Trim() ?? string.Empty,
            TheirNewTitle?.Trim() ?? string.Empty,
            StringComparison.OrdinalIgnoreCase);

    public double? CategoryOverlapScore => _result.CategoryOverlapScore;

    public bool OurCategoriesMatch => _result.OurCategoriesMatch;

    public bool TheirCategoriesMatch => _result.TheirCategoriesMatch;

    /// <summary>
    /// Empty when our categories match, otherwise the missing names joined with commas; for
    /// example, Tax and Bills give "Tax, Bills".
    /// </summary>
    public string OurCategoriesDisplay =>
        OurCategoriesMatch
            ? string.Empty
            : string.Join(", ", _result.OurCategoriesMissingFromPlugin);

    public string TheirCategoriesDisplay =>
        TheirCategoriesMatch
            ? string.Empty
            : string.Join(", ", _result.TheirCategoriesMissingFromOurs);

    /// <summary>
    /// Human-readable description of the attached reference PDF for display.
    /// </summary>
    public string ReferencePdfDisplay
    {
        get
        {
            // Anything other than an explicit true yields an empty string, so no reference line is
            // shown.
            if (_result.OurPdfExportedSuccessfully != true)
                return string.Empty;

            var name = _result.OurGeneratedPdfName;
            if (string.IsNullOrWhiteSpace(name))
                return "generated PDF attached as reference";

            return $"attached as '{name}'";
        }
    }

    /// <summary>
    /// True when there is a generated PDF to attach as a reference file for
    /// the plugin. Used in the copy payload fallback.
    /// </summary>
    public bool HasReferencePdf =>
        _result.OurGeneratedPdfBytes is { Length: > 0 };

    public bool HasErrors => _result.Errors.Count > 0;

    public string ErrorsDisplay => string.Join("\n", _result.Errors);

    public string? ErrorMessage => _result.ErrorMessage;

    public bool HasWarnings => _result.Warnings.Count > 0;

    public string WarningsDisplay => string.Join("\n", _result.Warnings);

    /// <summary>
    /// True when the plugin's response included a valid copy payload the UI
    /// can offer to save.
    /// </summary>
    public bool CanSaveCopyPayload => _result.CopyPayloadSource switch
    {
        CopyPayloadSource.Plugin => _result.CopyPayload is not null,
        CopyPayloadSource.Fallback => HasReferencePdf,
        _ => false,
    };

    /// <summary>
    /// Falls back to placeholder text when the result carries no replay JSON.
    /// </summary>
    public string ReplayJson => _result.ReplayJson ?? "(no replay JSON available)";

    public void Update(PluginExportValidationResult result)
    {
        _result = result;
        // An empty property name tells bindings that every property changed, so all the derived
        // values above are re-read from the new result.
        OnPropertyChanged(string.Empty);
    }
}
