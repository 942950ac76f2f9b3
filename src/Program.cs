/*
 * Entry point: builds the Avalonia app (App.axaml.cs) and runs it under the classic desktop lifetime.
 */
using System;
using Avalonia;
using Avalonia.ReactiveUI;

namespace PDFOrganizerWindows
{
    internal static class Program
    {
        [STAThread]
        public static void Main(string[] args) =>
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

        public static AppBuilder BuildAvaloniaApp() =>
            AppBuilder.Configure<App>().UsePlatformDetect().WithInterFont().LogToTrace().UseReactiveUI();
    }
}
