using System;
using System.Collections.Generic;
using System.Linq;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

/// <summary>
/// Result of Smart Organize (recursive scan + copy).
/// </summary>
public class SmartOrganizeResult
{
    /// <summary>PDFs discovered across all subfolders.</summary>
    public int FoundCount { get; init; }

    /// <summary>PDFs copied into the destination folder.</summary>
    public int CopiedCount { get; init; }

    /// <summary>Files that need manual review.</summary>
    public int NeedsReviewCount => Files.Count(f => f.NeedsReview);

    /// <summary>Destination folder.</summary>
    public string DestinationFolder { get; init; } = string.Empty;

    /// <summary>The copied files.</summary>
    public IReadOnlyList<PDFFileModel> Files { get; init; } = Array.Empty<PDFFileModel>();
}
