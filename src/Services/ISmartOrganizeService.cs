/*
 * Contract for one organizing run into a named folder under a destination root. It takes an AI
 * provider and its keys, plus a drive scope that defaults to Both. Callbacks report status text
 * and two-integer progress.
 */
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public interface ISmartOrganizeService
{
    Task<SmartOrganizeResult> RunAsync(
        string destinationRoot,
        string folderName,
        AIProvider provider,
        string? openAIKey = null,
        string? geminiKey = null,
        string? openRouterKey = null,
        string openRouterModel = "meta-llama/llama-3.3-70b-instruct",
        DriveScanScope scanScope = DriveScanScope.Both,
        Action<string>? onStatus = null,
        Action<int, int>? onProgress = null);
}
