/*
 * Loads the window's markup, tries to set its icon from a bundled asset, then creates a view model
 * that can close this window and makes it the data context.
 */
using System;
using Avalonia.Controls;

namespace PDFOrganizerWindows.Dialogs
{
    public partial class AboutWindow : Window
    {
        private readonly AboutWindowViewModel _viewModel;

        public AboutWindow()
        {
            InitializeComponent();
            
            // Any failure opening or decoding the icon is ignored, so the window still opens
            // without it.
            try
            {
                using var stream = Avalonia.Platform.AssetLoader.Open(new Uri("avares://PDFOrganizerWindows/Assets/AppIcon.ico"));
                Icon = new WindowIcon(stream);
            }
            catch { }

            _viewModel = new AboutWindowViewModel
            {
                CloseAction = () => Close()
            };
            DataContext = _viewModel;
        }
    }
}
