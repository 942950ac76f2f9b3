/*
 * Enums for scan stages, which drive types a scan covers, and why a file needs review.
 */
namespace PDFOrganizerWindows.Models;

public enum ScanState
{
    Idle = 0,
    Scanning,
    Analyzing,
    Done,
    NeedsReview
}

public enum DriveScanScope
{
    Fixed = 0,
    Removable,
    Both
}

public enum ReviewReason
{
    LowConfidence = 0,
    PasswordProtected
}
