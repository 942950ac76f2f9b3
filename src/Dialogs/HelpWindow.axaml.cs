/*
 * Loads the dialog's markup, tries to set the window icon from a bundled asset, then makes a view
 * model the data context and gives it a way to close this window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace PDFOrganizerWindows.Dialogs
{
    public partial class HelpWindow : Window
    {
        private readonly HelpWindowViewModel _viewModel;

        public HelpWindow()
        {
            InitializeComponent();
            SetWindowIcon();

            // The lambda captures this window, so the view model can close it without holding a
            // window reference.
            _viewModel = new HelpWindowViewModel
            {
                CloseAction = () => Close()
            };

            DataContext = _viewModel;
        }

        private void SetWindowIcon()
        {
            try
            {
                using var stream = Avalonia.Platform.AssetLoader.Open(
                    new Uri("avares://PDFOrganizerWindows/Assets/AppIcon.ico"));
                Icon = new Avalonia.Controls.WindowIcon(stream);
            }
            catch
            {
                // Ignore if icon is unavailable.
            }
        }
    }
}
