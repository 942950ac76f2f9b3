/*
 * Top-level document categories, each with an explicit integer value from zero to nine.
 */
namespace PDFOrganizerWindows.Models;

public enum PDFCategory
{
    Finance = 0,
    Legal = 1,
    Medical = 2,
    Education = 3,
    Personal = 4,
    Work = 5,
    Travel = 6,
    Tech = 7,
    Insurance = 8,
    Other = 9
}
