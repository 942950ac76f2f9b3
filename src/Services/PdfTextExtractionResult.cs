/*
 * Holds the outcome of PDF text extraction: combined text, page count and encryption flag.
 */
using UglyToad.PdfPig;

namespace PDFOrganizerWindows.Services
{
    public class PdfTextExtractionResult
    {
        public string CombinedText { get; set; } = string.Empty;
        public int PageCount { get; set; }
        public bool IsEncrypted { get; set; }
    }
}
