/*
 * Pulls a short text sample from a PDF for classification and a longer, capped text for content
 * search, and passes both through a filter that joins runs of single-letter tokens back into
 * words. ExtractZones reads a fixed set of pages with PdfPig and records the page count in the
 * PageCountStore. When that sample is under 20 characters, it renders the same pages to PNG and
 * runs OCR on them. ExtractSearchableText tries the full text first and only falls back to
 * ExtractZones, so OCR runs only for documents with almost no text layer.
 */
using PdfDoc = UglyToad.PdfPig.PdfDocument;

namespace PDFOrganizerWindows.Services;

/// <summary>
/// Extracts text from PDFs using PdfPig (physical zones), with image fallback via OCR.
/// After extraction, updates the page count store for sortable page column.
/// </summary>
public class PdfTextExtractorService
{
    private readonly PageCountStore _pageCountStore;
    private readonly PdfRendererService _renderer = new();
    /// <summary>
    /// Whether OCR runs is decided per call by TessdataAvailable; without tessdata, image-only PDFs
    /// simply yield empty text.
    /// </summary>
    private readonly OcrService _ocr = new(null, null);

    public PdfTextExtractorService(PageCountStore? pageCountStore = null)
    {
        // A store passed in by the caller lets the page column read the counts written here;
        // otherwise a new store is created.
        _pageCountStore = pageCountStore ?? new PageCountStore();
    }

    /// <summary>
    /// Returns the page count, the encryption flag and the sampled text, and never throws: any open
    /// or read failure gives empty text with PageCount 0.
    /// </summary>
    public PdfTextExtractionResult ExtractZones(string path)
    {
        var result = new PdfTextExtractionResult();
        try
        {
            using var doc = PdfDoc.Open(path);
            result.PageCount = doc.NumberOfPages;
            // The count is stored before the encryption check, so encrypted files still get a page
            // count.
            _pageCountStore.SetPageCount(path, result.PageCount);

            if (doc.IsEncrypted)
            {
                result.IsEncrypted = true;
                result.CombinedText = string.Empty;
                return result;
            }

            var allPageTexts = new List<string>();
            // Samples pages 1–3, the middle page when there are more than 4 pages, and the last
            // two pages when there are more than 3. For 10 pages that is 1, 2, 3, 5, 9, 10; in
            // shorter files the ranges can overlap and the same page is read twice.
            for (int p = 1; p <= Math.Min(3, doc.NumberOfPages); p++)
                allPageTexts.Add(doc.GetPage(p).Text ?? string.Empty);
            if (doc.NumberOfPages > 4)
            {
                int middle = (int)Math.Ceiling(doc.NumberOfPages / 2.0);
                allPageTexts.Add(doc.GetPage(middle).Text ?? string.Empty);
            }
            if (doc.NumberOfPages > 3)
            {
                for (int p = Math.Max(1, doc.NumberOfPages - 1); p <= doc.NumberOfPages; p++)
                    allPageTexts.Add(doc.GetPage(p).Text ?? string.Empty);
            }

            // Blank pages are dropped before joining so they add no empty lines; the single-letter
            // collapse then runs over the joined text.
            string combined = string.Join("\n", allPageTexts.Where(t => !string.IsNullOrWhiteSpace(t)));
            combined = CollapseSpacedLettersPerLine(combined);

            // Fewer than 20 characters is treated as having no usable text layer, as with scanned
            // pages.
            if (string.IsNullOrWhiteSpace(combined) || combined.Length < 20)
            {
                // Rebuilds the same page selection as above from the stored count, so OCR reads
                // the same pages PdfPig did.
                var pagesToOcr = new List<int>();
                for (int p = 1; p <= Math.Min(3, result.PageCount); p++)
                    pagesToOcr.Add(p);
                if (result.PageCount > 4)
                {
                    int middle = (int)Math.Ceiling(result.PageCount / 2.0);
                    pagesToOcr.Add(middle);
                }
                if (result.PageCount > 3)
                    pagesToOcr.AddRange(new[] { Math.Max(1, result.PageCount - 1), result.PageCount });

                var pngs = _renderer.RenderPagesToPng(path, pagesToOcr);
                var ocrParts = new List<string>();
                // If rendering produced nothing or tessdata is missing, ocrParts stays empty and
                // the short PdfPig text is kept as the result.
                if (pngs.Any() && _ocr.TessdataAvailable)
                {
                    foreach (var png in pngs)
                    {
                        var ocrResult = _ocr.RecognizeFromImage(png);
                        if (!string.IsNullOrWhiteSpace(ocrResult.Text))
                            ocrParts.Add(ocrResult.Text);
                    }
                }
                if (ocrParts.Any())
                    combined = CollapseSpacedLettersPerLine(string.Join("\n", ocrParts));
                // The rendered pages are read; their temp folder goes.
                if (pngs.Any())
                    try { Directory.Delete(Path.GetDirectoryName(pngs[0])!, recursive: true); } catch { }
            }

            result.CombinedText = combined;
            return result;
        }
        catch (Exception)
        {
            result.IsEncrypted = false;
            result.CombinedText = string.Empty;
            result.PageCount = 0;
            return result;
        }
    }

    /// <summary>
    /// Full document text for Content search: all pages up to maxChars, then OCR fallback if shorter than 20 chars.
    /// </summary>
    public string ExtractSearchableText(string path)
    {
        // Full text is capped at 100000 characters; 20 characters is the same threshold
        // ExtractZones uses.
        string fullText = ExtractFullText(path, 100000);
        if (!string.IsNullOrWhiteSpace(fullText) && fullText.Length >= 20)
            return fullText;
        // Falls back to the sampled, possibly OCR'd text, which also refreshes the stored page
        // count.
        return ExtractZones(path).CombinedText;
    }

    /// <summary>
    /// Extract text from all pages up to maxChars (for Content tab search). Logically continuous document.
    /// </summary>
    public string ExtractFullText(string path, int maxChars = 100000)
    {
        try
        {
            using var doc = PdfDoc.Open(path);
            // Encrypted files and a cap of zero or less both give an empty string.
            if (doc.IsEncrypted || maxChars <= 0)
                return string.Empty;
            var parts = new List<string>();
            int total = 0;
            for (int p = 1; p <= doc.NumberOfPages; p++)
            {
                string pageText = doc.GetPage(p)?.Text ?? string.Empty;
                if (string.IsNullOrWhiteSpace(pageText))
                    continue;
                // toAdd is the remaining budget, and the page that reaches the cap is cut to fit.
                // With maxChars 100 and pages of 60 and 70 characters, the second page is cut to
                // 40 and the next page breaks the loop.
                int toAdd = maxChars - total;
                if (toAdd <= 0)
                    break;
                if (pageText.Length > toAdd)
                    pageText = pageText.Substring(0, toAdd);
                total += pageText.Length;
                parts.Add(pageText);
            }
            // Newline separators are not counted against maxChars, so the joined text can exceed
            // it by one character per page boundary.
            string joined = string.Join("\n", parts);
            return CollapseSpacedLettersPerLine(joined);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Rejoins letter-spaced words: any run of three or more consecutive one-character tokens on a
    /// line is concatenated, so 'I N V O I C E 42' becomes 'INVOICE 42' while 'a b' stays as it is.
    /// Empty lines are removed and every line break becomes a single \n, even when no line changed.
    /// </summary>
    private static string CollapseSpacedLettersPerLine(string input)
    {
        if (string.IsNullOrEmpty(input)) return input;
        var lines = input.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        for (int li = 0; li < lines.Length; li++)
        {
            // Splitting on single spaces keeps an empty token for each double space; an empty
            // token has length 0 and so breaks a run.
            var tokens = lines[li].Split(' ', StringSplitOptions.None);
            bool changed = false;
            var outTokens = new List<string>();
            int i = 0;

            while (i < tokens.Length)
            {
                int j = i;
                while (j < tokens.Length && tokens[j].Length == 1) j++;

                int singleRun = j - i;
                if (singleRun >= 3)
                {
                    string merged = string.Concat(tokens.Skip(i).Take(singleRun));
                    outTokens.Add(merged);
                    changed = true;
                    i = j;
                }
                else
                {
                    outTokens.Add(tokens[i]);
                    i++;
                }
            }

            // Lines without a merged run are left exactly as they were, including their spacing.
            if (changed) lines[li] = string.Join(' ', outTokens);
        }
        return string.Join('\n', lines);
    }
}
