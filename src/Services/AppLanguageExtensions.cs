namespace PDFOrganizerWindows.Services;

/// <summary>
/// Extension methods for <see cref="AppLanguage"/>.
/// </summary>
public static class AppLanguageExtensions
{
    /// <summary>Returns the language's native (endonym) name.</summary>
    public static string NativeName(this AppLanguage language) => language switch
    {
        AppLanguage.Russian => "Русский",
        AppLanguage.English => "English",
        AppLanguage.German => "Deutsch",
        _ => "Español",
    };
}
