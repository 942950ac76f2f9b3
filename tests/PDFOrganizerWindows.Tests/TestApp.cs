// Headless Avalonia for the tests: the real App on the headless platform with Skia drawing, and a
// fresh HOME / app-data folder per test run so no test touches a person's settings.
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using PDFOrganizerWindows;

[assembly: AvaloniaTestApplication(typeof(PDFOrganizerWindows.Tests.TestApp))]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PDFOrganizerWindows.Tests;

public static class TestApp
{
    public static readonly string Home = Path.Combine(Path.GetTempPath(), "pdfsort-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void PointHomeAtTemp()
    {
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Directory.CreateDirectory(Path.Combine(Home, ".config"));
        Directory.CreateDirectory(Path.Combine(Home, ".local", "share"));
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, ".local", "share"));
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    /// <summary>
    /// Runs App's own start under a classic desktop lifetime, as Program.Main does, and returns the
    /// main window it builds. Unless the test saved a library to start with, an earlier test's saved
    /// library is dropped first: its start-time reload would race the test's own library.
    /// </summary>
    public static MainWindow StartMainWindow(bool keepSavedLibrary = false)
    {
        if (!keepSavedLibrary)
            new PDFOrganizerWindows.Services.SettingsStore().LibraryPath = "";
        var app = (App)Application.Current!;
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        // The headless session has already set the app up without a lifetime, and the setter
        // refuses after setup, so the field is set the way SetupWithLifetime would have set it.
        typeof(Application).GetField("_applicationLifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(app, lifetime);
        app.OnFrameworkInitializationCompleted();
        var window = (MainWindow)lifetime.MainWindow!;
        window.Show();
        // The headless window posts its activation; it runs now, as a shown window is active before
        // anyone can use it, so its reload never lands in the middle of a test's steps.
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>Lets the UI thread run until the condition holds (or 30 s pass).</summary>
    public static async Task<bool> WaitUntil(Func<bool> condition)
    {
        for (int i = 0; i < 600 && !condition(); i++)
            await Task.Delay(50);
        return condition();
    }

    /// <summary>The newest dialog of type T the main window owns, once it is open.</summary>
    public static async Task<T> OpenWindow<T>() where T : Window
    {
        var owner = ((IClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!).MainWindow!;
        await WaitUntil(() => owner.OwnedWindows.OfType<T>().Any());
        return owner.OwnedWindows.OfType<T>().Last();
    }

    /// <summary>A fresh empty folder under the test HOME.</summary>
    public static string NewFolder(string name)
    {
        var path = Path.Combine(Home, name + "-" + Guid.NewGuid().ToString("N")[..8]);
        Directory.CreateDirectory(path);
        return path;
    }
}
