/*
 * Keeps application settings in one JSON file under the roaming app data folder. The file is
 * loaded once in the constructor and rewritten in full by every property setter. API keys are
 * protected with Windows DPAPI for the current user and Base64-encoded, and are unprotected again
 * on each read. Each setter holds a lock around both the change and the write, so two setters
 * cannot interleave their saves.
 */
using System.IO;
using System.Text.Json;
using System.Security.Cryptography;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public class SettingsStore
{
    private const string FileName = "settings.json";

    private readonly object _lock = new();
    private SettingsData _data;
    // Set when the settings file exists but could not be read, so Save does not write over it.
    private bool _unreadable;

    private static readonly string SaveDirectory = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFSort");

    public string StoragePath => Path.Combine(SaveDirectory, FileName);

    /// <summary>
    /// An unset key reads as an empty string, never null.
    /// </summary>
    public string OpenAiKey
    {
        get => Decrypt(_data.OpenAiKeyEncrypted) ?? string.Empty;
        // Setting an empty or null key stores null, which reads back as an empty string.
        set { lock (_lock) { _data.OpenAiKeyEncrypted = Encrypt(value); Save(); } }
    }

    public string GeminiKey
    {
        get => Decrypt(_data.GeminiKeyEncrypted) ?? string.Empty;
        set { lock (_lock) { _data.GeminiKeyEncrypted = Encrypt(value); Save(); } }
    }

    public string OpenRouterKey
    {
        get => Decrypt(_data.OpenRouterKeyEncrypted) ?? string.Empty;
        set { lock (_lock) { _data.OpenRouterKeyEncrypted = Encrypt(value); Save(); } }
    }

    public string OpenRouterModel
    {
        get => _data.OpenRouterModel;
        set { lock (_lock) { _data.OpenRouterModel = value; Save(); } }
    }

    public AIProvider ActiveProvider
    {
        get => _data.ActiveProvider;
        set { lock (_lock) { _data.ActiveProvider = value; Save(); } }
    }

    public string LibraryPath
    {
        get => _data.LibraryPath;
        set { lock (_lock) { _data.LibraryPath = value; Save(); } }
    }

    public AppLanguage Language
    {
        get => _data.Language;
        set { lock (_lock) { _data.Language = value; Save(); } }
    }

    public ThemeMode Theme
    {
        get => _data.Theme;
        set { lock (_lock) { _data.Theme = value; Save(); } }
    }

    public SettingsStore()
    {
        _data = Load();
    }

    /// <summary>
    /// A missing file, any read or parse failure, a JSON null and a blank model all fall back to
    /// the default model id; the other fields take their type defaults. A read or parse failure
    /// also marks the file unreadable, so it is kept as it is.
    /// </summary>
    private SettingsData Load()
    {
        try
        {
            Directory.CreateDirectory(SaveDirectory);
            if (!File.Exists(StoragePath))
                return new SettingsData { OpenRouterModel = "meta-llama/llama-3.3-70b-instruct" };

            string json = File.ReadAllText(StoragePath);
            var data = JsonSerializer.Deserialize<SettingsData>(json) ?? new SettingsData();
            if (string.IsNullOrWhiteSpace(data.OpenRouterModel))
                data.OpenRouterModel = "meta-llama/llama-3.3-70b-instruct";
            return data;
        }
        catch
        {
            _unreadable = true;
            return new SettingsData { OpenRouterModel = "meta-llama/llama-3.3-70b-instruct" };
        }
    }

    /// <summary>
    /// Write errors are swallowed, so the in-memory value stays changed while the file keeps its
    /// old content until the next successful save. A file that could not be read is not written.
    /// </summary>
    private void Save()
    {
        if (_unreadable) return;
        try
        {
            Directory.CreateDirectory(SaveDirectory);
            string json = JsonSerializer.Serialize(_data, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(StoragePath, json);
        }
        catch { }
    }

    private static string? Encrypt(string? plain)
    {
        if (string.IsNullOrEmpty(plain)) return null;
        try
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(plain);
            // With CurrentUser scope, only the same Windows user account can unprotect these
            // bytes.
            var encrypted = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }
        catch { return plain; }
    }

    private static string? Decrypt(string? encrypted)
    {
        // Null and empty both read as null, which the getters turn into an empty string.
        if (string.IsNullOrEmpty(encrypted)) return null;
        try
        {
            var bytes = Convert.FromBase64String(encrypted);
            var decrypted = ProtectedData.Unprotect(bytes, null, DataProtectionScope.CurrentUser);
            return System.Text.Encoding.UTF8.GetString(decrypted);
        }
        catch { return encrypted; }
    }

    /// <summary>
    /// This is the serialized shape of settings.json; the three key properties hold the Base64
    /// output of Encrypt.
    /// </summary>
    private class SettingsData
    {
        public string? OpenAiKeyEncrypted { get; set; }
        public string? GeminiKeyEncrypted { get; set; }
        public string? OpenRouterKeyEncrypted { get; set; }
        public string OpenRouterModel { get; set; } = "meta-llama/llama-3.3-70b-instruct";
        public AIProvider ActiveProvider { get; set; }
        public string LibraryPath { get; set; } = string.Empty;
        public AppLanguage Language { get; set; }
        public ThemeMode Theme { get; set; }
    }
}
