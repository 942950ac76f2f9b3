/*
 * Starts the app by loading its XAML markup, hooking process-wide handlers that log crashes from
 * any thread and from unobserved tasks, and then, only under a classic desktop lifetime, building
 * the services by hand and handing them to the main window's view model. The organizing services
 * take the hash, scanner and classifier instances they depend on, so these are built first.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows
{
    public partial class App : Application
    {
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
            // The palettes, converter keys, FluentTheme and the control styles.
            InitializeTheme();
        }

        private static void WireGlobalExceptionHandlers()
        {
            // Catch exceptions on unobserved background threads (e.g., Task.Run crashes)
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                // ExceptionObject need not be an Exception, so anything else is wrapped with its
                // text and the logger always receives an Exception.
                var ex = e.ExceptionObject as Exception
                    ?? new Exception(e.ExceptionObject?.ToString());
                AppLogger.Error("AppDomain", ex);
            };

            // Catch exceptions from async Tasks that were never await-ed
            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                AppLogger.Error("TaskScheduler", e.Exception);
                // Marks the exception as handled after logging.
                e.SetObserved();
            };
        }

        public override void OnFrameworkInitializationCompleted()
        {
            // Wired before any service is built, so failures during construction are logged too.
            WireGlobalExceptionHandlers();
            var settingsStore = new SettingsStore();

            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                var hashService = new HashService();
                var pdfLibraryService = new PdfLibraryService();
                var providerService = new AiProviderService();
                var aiClassifierService = new AiClassifierService();
                var fileScannerService = new FileScannerService();
                // One hashService instance is shared by both organizers and the view model.
                var fileOrganizerService = new FileOrganizerService(hashService);
                var smartOrganizeService = new SmartOrganizeService(fileScannerService, aiClassifierService, hashService);

                var viewModel = new MainWindowViewModel(
                    pdfLibraryService,
                    providerService,
                    aiClassifierService,
                    fileScannerService,
                    fileOrganizerService,
                    smartOrganizeService,
                    hashService,
                    settingsStore);

                desktop.MainWindow = new MainWindow
                {
                    DataContext = viewModel
                };

                // Runs only once the window exists and has its view model.
                viewModel.ApplyTheme();
            }

            base.OnFrameworkInitializationCompleted();
        }
    }
}
