/*
 * Backs the settings dialog: the constructor copies stored settings into editable properties, the
 * view edits them through bindings, and Save writes them back to the settings store and pushes
 * them to the main window's view model before closing the dialog. Nothing reaches the store until
 * Save runs, so Close on its own discards edits. Four boolean flags act as a radio group for the
 * AI provider. Their change handlers send every pick through SelectProvider, which refuses a cloud
 * provider whose key is blank and keeps _appliedProvider as the last accepted choice. The Test
 * commands call each service online and write a localized result into that provider's status text.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PDFOrganizerWindows.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    private readonly SettingsStore _settingsStore;
    private readonly MainWindowViewModel _mainViewModel;
    /// <summary>
    /// Last provider accepted by ApplyProvider; SelectProvider reapplies it when a new pick is
    /// refused, so a refused pick snaps the flags back.
    /// </summary>
    private AIProvider _appliedProvider;

    /// <summary>
    /// Set while SelectProvider shows a refused pick once more, so that pick is not judged again.
    /// </summary>
    private bool _replayingRefusal;

    /// <summary>
    /// After ApplyProvider exactly one of these four flags is true; a flag set to true from the
    /// view runs its change handler at the bottom of the class.
    /// </summary>
    [ObservableProperty]
    private bool _isLocalProvider;

    [ObservableProperty]
    private bool _isOpenAIProvider;

    [ObservableProperty]
    private bool _isGeminiProvider;

    [ObservableProperty]
    private bool _isOpenRouterProvider;

    [ObservableProperty]
    private string _openAiKey = string.Empty;

    [ObservableProperty]
    private string _geminiKey = string.Empty;

    [ObservableProperty]
    private string _openRouterKey = string.Empty;

    [ObservableProperty]
    private string _openRouterModel = "meta-llama/llama-3.3-70b-instruct";

    [ObservableProperty]
    private string _libraryPath = string.Empty;

    [ObservableProperty]
    private AppLanguage _language;

    [ObservableProperty]
    private ThemeMode _themeMode;

    /// <summary>
    /// Index into Languages, bound to the language picker; its change handler maps it back to
    /// Language.
    /// </summary>
    [ObservableProperty]
    private int _languageIndex;

    /// <summary>
    /// 0 means dark and 1 means light, both in the constructor and in OnThemeIndexChanged; the two
    /// mappings must stay in step.
    /// </summary>
    [ObservableProperty]
    private int _themeIndex;

    [ObservableProperty]
    private string _openAIValidationStatus = string.Empty;

    [ObservableProperty]
    private string _geminiValidationStatus = string.Empty;

    [ObservableProperty]
    private string _openRouterValidationStatus = string.Empty;

    public IReadOnlyList<AppLanguage> Languages => LocalizationManager.Instance.Languages;

    public IReadOnlyList<string> LanguageNames => LocalizationManager.Instance.LanguageNames;

    /// <summary>
    /// Rebuilt on every read, so the names follow the current language; Light maps to the
    /// lightTheme text and every other value to darkTheme.
    /// </summary>
    public IReadOnlyList<string> ThemeNames => Enum.GetValues<ThemeMode>()
        .Select(theme => LocalizationManager.Instance.T(theme == ThemeMode.Light ? "lightTheme" : "darkTheme"))
        .ToList();

    public IReadOnlyList<ThemeMode> Themes { get; } = Enum.GetValues<ThemeMode>();

    /// <summary>
    /// Label texts are looked up on every read, in whatever language LocalizationManager currently
    /// has.
    /// </summary>
    public string LLanguage => LocalizationManager.Instance.T("language");

    public string LTheme => LocalizationManager.Instance.T("theme");

    public string LSettingsTitle => LocalizationManager.Instance.T("settings");

    public string LLibraryFolder => LocalizationManager.Instance.T("libraryFolder");

    public string LOpenInExplorer => LocalizationManager.Instance.T("openInExplorer");

    public string LChangeLibraryFolder => LocalizationManager.Instance.T("changeLibraryFolder");

    public string LAIProvider => LocalizationManager.Instance.T("aiProvider");

    public string LLocalProvider => LocalizationManager.Instance.T("localProvider");

    public string LOpenAi => LocalizationManager.Instance.T("openAi");

    public string LGemini => LocalizationManager.Instance.T("gemini");

    public string LOpenRouter => LocalizationManager.Instance.T("openRouter");

    public string LApiKey => LocalizationManager.Instance.T("apiKey");

    public string LModel => LocalizationManager.Instance.T("model");

    public string LTest => LocalizationManager.Instance.T("test");

    public string LSave => LocalizationManager.Instance.T("save");

    public string LCancel => LocalizationManager.Instance.T("cancel");

    public SettingsViewModel(SettingsStore settingsStore, MainWindowViewModel mainViewModel)
    {
        _settingsStore = settingsStore;
        _mainViewModel = mainViewModel;
        OpenAiKey = _settingsStore.OpenAiKey;
        GeminiKey = _settingsStore.GeminiKey;
        OpenRouterKey = _settingsStore.OpenRouterKey;
        OpenRouterModel = _settingsStore.OpenRouterModel;
        LibraryPath = _settingsStore.LibraryPath;
        Language = _settingsStore.Language;
        ThemeMode = _settingsStore.Theme;

        // If the stored language is not in Languages, the loop finds nothing and LanguageIndex
        // keeps its default of 0.
        for (var i = 0; i < Languages.Count; i++)
        {
            if (Languages[i] == Language)
            {
                LanguageIndex = i;
                break;
            }
        }

        // For example Light gives 1; any other mode gives 0, which OnThemeIndexChanged reads as
        // Dark.
        ThemeIndex = ThemeMode == ThemeMode.Light ? 1 : 0;

        // A stored cloud provider whose key is now blank falls back to local sorting, so the
        // dialog does not open with an unusable selection; the keys must be copied above first
        // because HasKey reads them.
        var stored = _settingsStore.ActiveProvider;
        if (stored != AIProvider.None && !HasKey(stored)) stored = AIProvider.None;
        ApplyProvider(stored);
    }

    [RelayCommand]
    private void OpenLibrary()
    {
        // Does nothing for an empty path or for a folder that no longer exists.
        if (!string.IsNullOrWhiteSpace(LibraryPath) && Directory.Exists(LibraryPath))
            FileOperationsService.OpenInExplorer(LibraryPath);
    }

    [RelayCommand]
    private async Task SelectLibraryAsync()
    {
        // A cancelled dialog returns null or empty and leaves the current path; a new path is
        // stored only when Save runs.
        var selected = await _mainViewModel.ShowFolderDialogAsync();
        if (!string.IsNullOrEmpty(selected))
        {
            LibraryPath = selected;
        }
    }

    /// <summary>
    /// Called from the flag change handlers. With the OpenAI key blank, ticking OpenAI writes the
    /// warning into the OpenAI status and reapplies the previous provider, which sets the flags
    /// back.
    /// </summary>
    private void SelectProvider(AIProvider provider)
    {
        if (_replayingRefusal) return;
        if (provider != AIProvider.None && !HasKey(provider))
        {
            SetKeyWarning(provider);
            var previous = _appliedProvider;
            ApplyProvider(previous);
            // The pressed button does not follow a change made during its own write, so once that
            // write is over the refused pick is shown again and undone, which the button follows.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                _replayingRefusal = true;
                ApplyProvider(provider);
                _replayingRefusal = false;
                ApplyProvider(previous);
            });
            return;
        }
        ApplyProvider(provider);
    }

    private void ApplyProvider(AIProvider provider)
    {
        // Flags that already hold their new value raise no change, so the handler fired by the
        // flag turned true calls back here once with the same provider and then stops.
        _appliedProvider = provider;
        IsLocalProvider = provider == AIProvider.None;
        IsOpenAIProvider = provider == AIProvider.OpenAI;
        IsGeminiProvider = provider == AIProvider.Gemini;
        IsOpenRouterProvider = provider == AIProvider.OpenRouter;
    }

    /// <summary>
    /// Local sorting (None) needs no key, so every value other than the three cloud providers
    /// counts as having one.
    /// </summary>
    private bool HasKey(AIProvider provider) => provider switch
    {
        AIProvider.OpenAI => !string.IsNullOrWhiteSpace(OpenAiKey),
        AIProvider.Gemini => !string.IsNullOrWhiteSpace(GeminiKey),
        AIProvider.OpenRouter => !string.IsNullOrWhiteSpace(OpenRouterKey),
        _ => true,
    };

    /// <summary>
    /// Writes the localized enterKeyFirst text into the status line of the provider the user tried
    /// to use; None has no status line and is ignored.
    /// </summary>
    private void SetKeyWarning(AIProvider provider)
    {
        var msg = LocalizationManager.Instance.T("enterKeyFirst");
        switch (provider)
        {
            case AIProvider.OpenAI:
                OpenAIValidationStatus = msg;
                break;
            case AIProvider.Gemini:
                GeminiValidationStatus = msg;
                break;
            case AIProvider.OpenRouter:
                OpenRouterValidationStatus = msg;
                break;
        }
    }

    [RelayCommand]
    private async Task TestOpenAIAsync()
    {
        // The checking text shows while the request runs; the awaited result then replaces it.
        OpenAIValidationStatus = LocalizationManager.Instance.T("checking");
        var ok = await ValidateKeyAsync(AiEndpoint.Url("https://api.openai.com/v1/models"), OpenAiKey, "Authorization", "Bearer ");
        OpenAIValidationStatus = ok ? LocalizationManager.Instance.T("keyValid") : LocalizationManager.Instance.T("keyInvalid");
    }

    [RelayCommand]
    private async Task TestGeminiAsync()
    {
        GeminiValidationStatus = LocalizationManager.Instance.T("checking");
        // The Gemini key is sent twice: escaped in the query string and again in the header.
        var url = AiEndpoint.Url("https://generativelanguage.googleapis.com/v1beta/models?key=" + Uri.EscapeDataString(GeminiKey));
        var ok = await ValidateKeyAsync(url, GeminiKey, "X-goog-api-key", "");
        GeminiValidationStatus = ok ? LocalizationManager.Instance.T("keyValid") : LocalizationManager.Instance.T("keyInvalid");
    }

    [RelayCommand]
    private async Task TestOpenRouterAsync()
    {
        OpenRouterValidationStatus = LocalizationManager.Instance.T("checking");

        // Step one confirms the key by listing models; only a working key goes on to the model
        // check.
        var keyOk = await ValidateKeyAsync(AiEndpoint.Url("https://openrouter.ai/api/v1/models"), OpenRouterKey, "Authorization", "Bearer ");
        if (!keyOk)
        {
            OpenRouterValidationStatus = LocalizationManager.Instance.T("keyInvalid");
            return;
        }

        // Null from the model check means success; any other value is already a localized message
        // to show.
        var issue = await CheckOpenRouterModelAsync(OpenRouterKey, OpenRouterModel);
        OpenRouterValidationStatus = issue == null ? LocalizationManager.Instance.T("keyValid") : issue;
    }

    /// <summary>
    /// Sends a one-token chat request with the chosen model, so a key that can list models but
    /// cannot use this model is still reported. Returns null on success, otherwise a localized
    /// reason.
    /// </summary>
    private static async Task<string?> CheckOpenRouterModelAsync(string apiKey, string model)
    {
        // A blank model name is reported as not found without any network call.
        if (string.IsNullOrWhiteSpace(model))
            return LocalizationManager.Instance.T("modelNotFound");

        var payload = new
        {
            model = model,
            messages = new[] { new { role = "user", content = "ping" } },
            max_tokens = 1,
        };
        var json = JsonSerializer.Serialize(payload);
        using var content = new StringContent(json, Encoding.UTF8, "application/json");

        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        using var msg = new HttpRequestMessage(HttpMethod.Post, AiEndpoint.Url("https://openrouter.ai/api/v1/chat/completions")) { Content = content };
        msg.Headers.Add("Authorization", "Bearer " + apiKey);
        msg.Headers.Add("HTTP-Referer", "PDFSort/1.0");
        msg.Headers.Add("X-Title", "PDFSort");
        try
        {
            using var response = await http.SendAsync(msg);
            if (response.IsSuccessStatusCode) return null;

            // The body is optional detail: a failed read is ignored and the message falls back to
            // the status text alone.
            string? detail = null;
            try { detail = await response.Content.ReadAsStringAsync(); } catch { }
            // For example a 400-character error body keeps its first 150 characters plus an
            // ellipsis.
            if (detail != null && detail.Length > 150) detail = detail[..150] + "…";

            var status = (int)response.StatusCode;
            // 402 and 403 both read as no access; an unlisted code such as 500 becomes the network
            // error text followed by (HTTP 500).
            var main = status switch
            {
                401 => LocalizationManager.Instance.T("keyInvalid"),
                402 => LocalizationManager.Instance.T("noAccess"),
                403 => LocalizationManager.Instance.T("noAccess"),
                404 => LocalizationManager.Instance.T("modelNotFound"),
                429 => LocalizationManager.Instance.T("rateLimited"),
                _ => LocalizationManager.Instance.T("networkError") + $" (HTTP {status})",
            };
            // An empty body adds nothing, so the result is then the status text alone.
            return detail != null && detail.Length > 0 ? main + ": " + detail : main;
        }
        catch
        {
            // Timeouts after 10 seconds and connection failures land here and carry no status
            // code.
            return LocalizationManager.Instance.T("networkError");
        }
    }

    /// <summary>
    /// Sends a GET with the key in the given header and treats any 2xx reply as valid. A blank key
    /// returns false without a request, and every exception, including the 10-second timeout, also
    /// yields false.
    /// </summary>
    private static async Task<bool> ValidateKeyAsync(string url, string apiKey, string headerName, string headerPrefix)
    {
        if (string.IsNullOrWhiteSpace(apiKey))
            return false;

        try
        {
            using var http = new HttpClient();
            http.Timeout = TimeSpan.FromSeconds(10);
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add(headerName, headerPrefix + apiKey);
            using var response = await http.SendAsync(request);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    [RelayCommand]
    private void Save()
    {
        // The guard mirrors SelectProvider: a keyless cloud choice aborts the whole save and
        // leaves the dialog open with a warning.
        var provider = GetSelectedProvider();
        if (provider != AIProvider.None && !HasKey(provider))
        {
            SetKeyWarning(provider);
            return;
        }

        // The old language must be read before CurrentLanguage is replaced, because the folder
        // rename needs both the old and the new language.
        var oldLanguage = LocalizationManager.Instance.CurrentLanguage;

        _settingsStore.Language = Language;
        LocalizationManager.Instance.CurrentLanguage = Language;

        // Folders are renamed only on a real change; saving with the same language leaves them
        // alone.
        if (oldLanguage != Language)
            _mainViewModel.RenameLocalizedFolders(oldLanguage, Language);
        _settingsStore.OpenAiKey = OpenAiKey;
        _settingsStore.GeminiKey = GeminiKey;
        _settingsStore.OpenRouterKey = OpenRouterKey;
        _settingsStore.OpenRouterModel = OpenRouterModel;
        _settingsStore.ActiveProvider = provider;
        _settingsStore.Theme = ThemeMode;

        _mainViewModel.ThemeMode = ThemeMode;

        // The comparison ignores case, so a path that differs only in letter case does not reapply
        // the library folder.
        if (!string.Equals(_settingsStore.LibraryPath, LibraryPath, StringComparison.OrdinalIgnoreCase))
        {
            _settingsStore.LibraryPath = LibraryPath;
            // The folder switch is started without being awaited, so the dialog closes while it
            // may still be running.
            _ = _mainViewModel.ApplyLibraryFolderAsync(LibraryPath);
        }
        // Besides the store, the main view model is given the saved keys, model and provider
        // directly.
        _mainViewModel.OpenAIKey = OpenAiKey;
        _mainViewModel.GeminiKey = GeminiKey;
        _mainViewModel.OpenRouterKey = OpenRouterKey;
        _mainViewModel.OpenRouterModel = OpenRouterModel;
        _mainViewModel.ActiveAIProviderEnum = provider;

        Close();
    }

    [RelayCommand]
    private void Close()
    {
        // Closes the first SettingsWindow owned by the main window; without a desktop lifetime or
        // main window nothing happens.
        var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (mainWindow != null)
        {
            foreach (var window in mainWindow.OwnedWindows)
            {
                if (window is SettingsWindow)
                {
                    window.Close();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks the flags in a fixed order and falls back to None when no cloud flag is set.
    /// </summary>
    private AIProvider GetSelectedProvider()
    {
        if (IsOpenAIProvider) return AIProvider.OpenAI;
        if (IsGeminiProvider) return AIProvider.Gemini;
        if (IsOpenRouterProvider) return AIProvider.OpenRouter;
        return AIProvider.None;
    }

    /// <summary>
    /// Only a flag turning true starts a selection; the false values that ApplyProvider writes to
    /// the other flags are ignored here.
    /// </summary>
    partial void OnIsLocalProviderChanged(bool value) { if (value) SelectProvider(AIProvider.None); }
    partial void OnIsOpenAIProviderChanged(bool value) { if (value) SelectProvider(AIProvider.OpenAI); }
    partial void OnIsGeminiProviderChanged(bool value) { if (value) SelectProvider(AIProvider.Gemini); }
    partial void OnIsOpenRouterProviderChanged(bool value) { if (value) SelectProvider(AIProvider.OpenRouter); }

    /// <summary>
    /// Clearing the key of the selected provider switches to local sorting. While the constructor
    /// copies the keys no flag is set yet, so these handlers do nothing then.
    /// </summary>
    partial void OnOpenAiKeyChanged(string value) { if (string.IsNullOrWhiteSpace(value) && GetSelectedProvider() == AIProvider.OpenAI) ApplyProvider(AIProvider.None); }
    partial void OnGeminiKeyChanged(string value) { if (string.IsNullOrWhiteSpace(value) && GetSelectedProvider() == AIProvider.Gemini) ApplyProvider(AIProvider.None); }
    partial void OnOpenRouterKeyChanged(string value) { if (string.IsNullOrWhiteSpace(value) && GetSelectedProvider() == AIProvider.OpenRouter) ApplyProvider(AIProvider.None); }

    /// <summary>
    /// Out-of-range values such as -1 are ignored and Language stays as it was.
    /// </summary>
    partial void OnLanguageIndexChanged(int value)
    {
        if (value >= 0 && value < Languages.Count)
            Language = Languages[value];
    }

    /// <summary>
    /// Values other than 0 and 1 leave ThemeMode unchanged.
    /// </summary>
    partial void OnThemeIndexChanged(int value)
    {
        if (value == 0) ThemeMode = ThemeMode.Dark;
        else if (value == 1) ThemeMode = ThemeMode.Light;
    }
}
