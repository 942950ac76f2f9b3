/*
 * The local weighted classifier. Every keyword of a category (PDFCategory.Keywords) found in the
 * text at the start of a word adds its word count, so phrases weigh more than single words, for at
 * most three occurrences. The best category wins; its subcategory is the one of its own list whose
 * keywords score highest. Confidence grows with the winner's lead over the others and with its
 * score; below 0.5 the file needs review. The Guess* methods run the same rules on a file name.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public static class ClassificationHelpers
{
    private const double ReviewThreshold = 0.5;
    private const int MaxHitsPerKeyword = 3;

    private static readonly ConcurrentDictionary<string, Regex> Patterns = new();

    public static (PDFCategory Category, PDFSubcategory Subcategory, double Confidence, bool NeedsReview) ClassifyWeighted(
        string text, long fileSize)
    {
        // The size is part of the callers' contract; small files are already flagged before this
        // runs, so only the text decides here.
        var lower = (text ?? string.Empty).ToLowerInvariant();

        var scores = Enum.GetValues<PDFCategory>()
            .Where(c => c != PDFCategory.Other)
            .Select(c => (Category: c, Score: Score(lower, c.Keywords())))
            .OrderByDescending(s => s.Score)
            .ToList();

        var best = scores[0];
        if (best.Score == 0)
            return (PDFCategory.Other, PDFSubcategory.None, 0.0, true);

        var total = scores.Sum(s => s.Score);
        var lead = best.Score / total;
        var strength = Math.Min(1.0, best.Score / 6.0);
        var confidence = Math.Round(0.5 * lead + 0.5 * strength, 2);

        var subcategory = best.Category.Subcategories()
            .Select(s => (Sub: s, Score: Score(lower, s.Keywords())))
            .Where(s => s.Score > 0)
            .OrderByDescending(s => s.Score)
            .Select(s => s.Sub)
            .FirstOrDefault(PDFSubcategory.None);

        return (best.Category, subcategory, confidence, confidence < ReviewThreshold);
    }

    public static PDFCategory GuessCategory(string path) => ClassifyName(path).Category;

    public static PDFSubcategory GuessSubcategory(string path) => ClassifyName(path).Subcategory;

    public static ScanState GuessScanState(string path) =>
        ClassifyName(path).NeedsReview ? ScanState.NeedsReview : ScanState.Done;

    // "Invoice_2024-03.pdf" is read as "invoice 2024 03".
    private static (PDFCategory Category, PDFSubcategory Subcategory, double Confidence, bool NeedsReview) ClassifyName(string path) =>
        ClassifyWeighted(Regex.Replace(Path.GetFileNameWithoutExtension(path ?? string.Empty), @"[_\-.]+", " "), 0);

    private static double Score(string lowerText, System.Collections.Generic.IReadOnlyList<string> keywords)
    {
        double score = 0;
        foreach (var keyword in keywords.Distinct())
        {
            var hits = Patterns.GetOrAdd(keyword, k => new Regex(@"(?<![\p{L}\p{N}])" + Regex.Escape(k), RegexOptions.CultureInvariant))
                .Matches(lowerText).Count;
            if (hits > 0)
                score += Math.Min(hits, MaxHitsPerKeyword) * keyword.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
        }
        return score;
    }
}
