/*
 * Supplies the about dialog's bindable texts, each read once from the localization singleton when
 * the view model is built, plus a fixed version string that is not localized. The close command
 * only calls whatever CloseAction the hosting window assigns, so it does nothing until that
 * delegate is set.
 */
using PDFOrganizerWindows.Services;
using System;

namespace PDFOrganizerWindows.Dialogs;

public partial class AboutWindowViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    /// <summary>
    /// The toolkit generates a public AppName property with change notification from this field, as
    /// it does for each field below.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _appName = LocalizationManager.Instance.T("appName");

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _version = "1.0.0";

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _author = LocalizationManager.Instance.T("author");

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _description = LocalizationManager.Instance.T("description");

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _closeText = LocalizationManager.Instance.T("close");

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _aboutTitle = LocalizationManager.Instance.T("about");

    public Action? CloseAction { get; set; }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Close()
    {
        CloseAction?.Invoke();
    }
}
