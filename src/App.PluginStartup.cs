/*
 * Starts the desktop app: once the framework is ready, every plugin type returned by
 * PluginLoader.Load is registered with MainWindowViewModel, and only then are the main window and
 * its view model built.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using PDFOrganizerWindows.ViewModels;

namespace PDFOrganizerWindows;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Registration runs before the view model below is created, so that view model can see
            // every loaded type.
            foreach (var pluginType in Services.PluginLoader.Load())
            {
                MainWindowViewModel.RegisterPluginType(pluginType);
            }

            desktop.MainWindow = new MainWindow
            {
                DataContext = new MainWindowViewModel(),
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
