/*
 * Runs the Avalonia startup sequence. Initialization loads the XAML markup, then sets up the
 * app-data layer and the database mapping store. A user with no company code is sent to the
 * welcome page. Otherwise the green accent is applied, the saved identity and rule engine settings
 * are restored, and two fire-and-forget tasks start. One task fetches an accent colour setting
 * from the production API and writes brushes into the shared application resource dictionary. The
 * other runs an integrity check, uploads pending proofs and starts the tray service, starting the
 * tray without a client if any step throws.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Themes.Fluent;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using PDFOrganizerWindows.Views;

namespace PDFOrganizerWindows;

public partial class App : Application
{
    public override void Initialize()
    {
        // Loads the companion markup, which registers FluentTheme and the dark brush keys;
        // Avalonia calls this before OnFrameworkInitializationCompleted, so those resources exist
        // when the accent brushes are written.
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Only the company-code branch touches identity, rules, accent colour or the tray, so on a
    /// first run none of these services are started here.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        // Initialize shared AppData layer first - before any identity or sync operations
        AppDataService.Instance.Initialize();

        // Initialize Database fallback store
        DatabaseMappingStore.Instance.Initialize();

        // Check if company code exists, redirect to welcome if not
        if (!AppDataService.Instance.HasCompanyCode())
        {
            // Navigate to welcome page
            MainWindowViewModel.CurrentPage = new WelcomeViewModel();
        }
        else
        {
            // Apply default theme immediately while we check saved preference
            ApplyDefaultAccentColor();

            // Load saved machine identity before any sync operations
            MachineIdentityService.Instance.LoadSavedIdentity();

            // Load saved rule engine settings
            var settings = AppDataService.Instance.LoadRuleEngineSettings();
            // Debug.WriteLine is compiled only into DEBUG builds, so this logging has no effect in
            // release.
            System.Diagnostics.Debug.WriteLine($"[App] Loaded rule engine settings: IsEnabled={settings.IsEnabled}");
            // The rule engine is configured synchronously, before either background task is
            // launched.
            RuleEngine.Instance.UpdateSettings(settings);

            // Load and apply accent color setting asynchronously
            _ = LoadAndApplyAccentColorSetting();

            // Check integrity before starting service
            _ = CheckIntegrityAndStartService();
        }

        // The two discarded tasks keep running after this returns; both catch their own
        // exceptions, so neither can fault unobserved.
        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Replaces the default accent with the server's value when one arrives. If the call fails,
    /// throws or returns an empty value, the same green default is applied a second time.
    /// </summary>
    private static async Task LoadAndApplyAccentColorSetting()
    {
        try
        {
            // Each background task builds its own ApiClient; no client instance is shared between
            // them.
            var client = new ApiClient(ApiClient.ProductionApiBaseUrl);
            var response = await client.GetAppSettingAsync("accent_color");
            // Success false, a null value and an empty value all fall through to the default
            // below.
            if (response.Success && !string.IsNullOrEmpty(response.Value))
            {
                // An unknown value such as "red" matches no case in ApplyAccentColor, so the
                // resources keep the green written at startup.
                ApplyAccentColor(response.Value);
                // Returning here stops the default from overwriting the colour just applied.
                return;
            }
        }
        catch
        {
            // Silently fail - default will be applied by UI
        }

        // Default to green theme
        ApplyDefaultAccentColor();
    }

    /// <summary>
    /// Each step runs strictly in order, and the tray is always started, with or without a client.
    /// </summary>
    private static async Task CheckIntegrityAndStartService()
    {
        try
        {
            var client = new ApiClient(ApiClient.ProductionApiBaseUrl);
            // Status is only logged; the code below proceeds whatever the check reports.
            var status = await IntegrityCheckService.Instance.CheckIntegrityAsync(client);

            System.Diagnostics.Debug.WriteLine(
                $"Integrity check: {status.StatusMessage} (Status={status.Status}, " +
                $"Total={status.TotalInPool}, Clean={status.CleanToday})");

            // Awaited before the tray starts, so a failed upload moves control to the fallback
            // start below.
            await ProofService.Instance.UploadUnuploadedAsync(client);

            // Only this path hands the tray the client that was used for the check and the upload.
            TrayService.Instance.Start(client);
        }
        catch
        {
            // Reached when the check, the upload or the client-aware start throws; the tray then
            // starts through the parameterless overload.
            TrayService.Instance.Start();
        }
    }

    /// <summary>
    /// Writes brushes into the application-level dictionary. When Current or its Resources is null,
    /// nothing is written.
    /// </summary>
    private static void ApplyDefaultAccentColor()
    {
        // Completely replace the light theme palette with our Material You green colors
        // This ensures all system brushes are green, not blue
        if (Current?.Resources is not null)
        {
            // Set the green accent colors directly
            Current.Resources["SystemAccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF006A4E"));
            // The three Light entries step down from the palest green and the three Dark entries
            // step down from the base, giving six shades around #FF006A4E.
            Current.Resources["SystemAccentColorLight1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF93EDC4"));
            Current.Resources["SystemAccentColorLight2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF7FD9AE"));
            Current.Resources["SystemAccentColorLight3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF6BC599"));
            Current.Resources["SystemAccentColorDark1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF004530"));
            Current.Resources["SystemAccentColorDark2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF003019"));
            Current.Resources["SystemAccentColorDark3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF002010"));

            // Also update the theme resources
            Current.Resources["AccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF006A4E"));
            // Same green with alpha 0x1F, which is 31 of 255, about 12% opacity, for a faint
            // tinted background.
            Current.Resources["AccentColorLight"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#1F006A4E"));
        }
    }

    /// <summary>
    /// Unlike the default, no branch here sets AccentColor or AccentColorLight. Those two keys keep
    /// whatever ApplyDefaultAccentColor wrote.
    /// </summary>
    private static void ApplyAccentColor(string color)
    {
        // Apply the color setting
        // Valid colors: "Green" (default), "Blue", "Purple", "Orange"
        if (Current?.Resources is null) return;

        // Lowercasing makes the match case-insensitive: "Blue", "BLUE" and "blue" all select the
        // blue case. Any other string matches nothing and changes no resource.
        switch (color.ToLowerInvariant())
        {
            // Matches the seven SystemAccent values of ApplyDefaultAccentColor.
            case "green":
                Current.Resources["SystemAccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF006A4E"));
                Current.Resources["SystemAccentColorLight1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF93EDC4"));
                Current.Resources["SystemAccentColorLight2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF7FD9AE"));
                Current.Resources["SystemAccentColorLight3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF6BC599"));
                Current.Resources["SystemAccentColorDark1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF004530"));
                Current.Resources["SystemAccentColorDark2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF003019"));
                Current.Resources["SystemAccentColorDark3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF002010"));
                break;
            // Each case overwrites the same seven keys, so switching between colours leaves no
            // brush from the previous choice behind.
            case "blue":
                Current.Resources["SystemAccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF035EB6"));
                Current.Resources["SystemAccentColorLight1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF8ABCD6"));
                Current.Resources["SystemAccentColorLight2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF7AAAC6"));
                Current.Resources["SystemAccentColorLight3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF6A98B6"));
                Current.Resources["SystemAccentColorDark1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF023E76"));
                Current.Resources["SystemAccentColorDark2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF01325A"));
                Current.Resources["SystemAccentColorDark3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF002040"));
                break;
            case "purple":
                Current.Resources["SystemAccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF6750A4"));
                Current.Resources["SystemAccentColorLight1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFD0BCFF"));
                Current.Resources["SystemAccentColorLight2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFB69DF8"));
                Current.Resources["SystemAccentColorLight3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF9A82DB"));
                Current.Resources["SystemAccentColorDark1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF4F378B"));
                Current.Resources["SystemAccentColorDark2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF381E72"));
                Current.Resources["SystemAccentColorDark3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF21005D"));
                break;
            case "orange":
                Current.Resources["SystemAccentColor"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFD75C1A"));
                Current.Resources["SystemAccentColorLight1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFFFD1AE"));
                Current.Resources["SystemAccentColorLight2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFFFBDAA"));
                Current.Resources["SystemAccentColorLight3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFFFAE96"));
                Current.Resources["SystemAccentColorDark1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFB14C19"));
                Current.Resources["SystemAccentColorDark2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FFA53F14"));
                Current.Resources["SystemAccentColorDark3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#FF9A320F"));
                break;
        }
    }
}
