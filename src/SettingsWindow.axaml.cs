/*
 * Loads the window's layout from its markup, then tries to set the title-bar icon from an icon
 * file bundled with the app; any error there is ignored, so the window still opens.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
namespace PDFOrganizerWindows;

public partial class SettingsWindow : Window
{
    public SettingsWindow()
    {
        InitializeComponent();
        SetWindowIcon();
    }

    private void SetWindowIcon()
    {
        try
        {
            // The using declaration disposes the stream when the method returns, after WindowIcon
            // has been built from it.
            using var iconStream = AssetLoader.Open(
                new Uri("avares://PDFOrganizerWindows/Assets/AppIcon.ico"));
            Icon = new WindowIcon(iconStream);
        }
        catch
        {
            // Icon loading failed, continue without custom icon
        }
    }
}
