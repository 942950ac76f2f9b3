/*
 * Points the fixed AI service addresses at another host. When the environment variable
 * PDFSORT_AI_BASE_URL is set (for example http://127.0.0.1:8765, the stand-in in stubs/), its
 * scheme, host and port replace those of every provider URL and the path and query are kept;
 * unset, the URLs are returned unchanged and the real services are called.
 */
namespace PDFOrganizerWindows.Services;

public static class AiEndpoint
{
    /// <summary>
    /// Read on every call, so a value set while the program runs (as the tests do) applies to the
    /// next request. Example: https://openrouter.ai/api/v1/models becomes
    /// http://127.0.0.1:8765/api/v1/models.
    /// </summary>
    public static string Url(string url)
    {
        var baseUrl = Environment.GetEnvironmentVariable("PDFSORT_AI_BASE_URL");
        if (string.IsNullOrWhiteSpace(baseUrl)) return url;
        return new Uri(baseUrl).GetLeftPart(UriPartial.Authority) + new Uri(url).PathAndQuery;
    }
}
