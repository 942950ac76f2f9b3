/*
 * Sort orders for file lists by name, size or date, each ascending or descending.
 */
namespace PDFOrganizerWindows.Models;

public enum SortOption
{
    NameAsc = 0,
    NameDesc,
    SizeAsc,
    SizeDesc,
    DateAsc,
    DateDesc
}
