/*
 * The outcome of validating a plugin's export against ours: the two titles, the category
 * comparison, the reference PDF we generated, errors and warnings, and the payload to copy.
 */
namespace PDFOrganizerWindows.Models;

/// <summary>
/// Where the copy payload came from: the plugin's response, our fallback, or nowhere.
/// </summary>
public enum CopyPayloadSource
{
    None,
    Plugin,
    Fallback,
}

public class PluginExportValidationResult
{
    public string ReferenceFile { get; init; } = string.Empty;
    public string OurNewTitle { get; init; } = string.Empty;
    public string TheirNewTitle { get; init; } = string.Empty;
    public bool TitleMatches { get; init; }
    public double? CategoryOverlapScore { get; init; }
    public bool OurCategoriesMatch { get; init; }
    public bool TheirCategoriesMatch { get; init; }
    public IReadOnlyList<string> OurCategoriesMissingFromPlugin { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> TheirCategoriesMissingFromOurs { get; init; } = Array.Empty<string>();
    public bool? OurPdfExportedSuccessfully { get; init; }
    public string? OurGeneratedPdfName { get; init; }
    public byte[]? OurGeneratedPdfBytes { get; init; }
    public IReadOnlyList<string> Errors { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> Warnings { get; init; } = Array.Empty<string>();
    public string? ErrorMessage { get; init; }
    public CopyPayloadSource CopyPayloadSource { get; init; }
    public string? CopyPayload { get; init; }
    public string? ReplayJson { get; init; }
}
