/*
 * Contract for classifying a batch of PDF models through a chosen AI provider, reporting integer
 * progress and keeping a list of call errors that callers can read and clear.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface IAiClassifierService
{
    Task<IReadOnlyList<PDFFileModel>> ClassifyAsync(
        IEnumerable<PDFFileModel> files,
        AIProvider provider,
        string? openAIKey = null,
        string? geminiKey = null,
        string? openRouterKey = null,
        string openRouterModel = "meta-llama/llama-3.3-70b-instruct",
        Action<int>? onProgress = null);

    IReadOnlyList<string> LastAICallErrors { get; }
    void ClearAICallErrors();
}
