/*
 * Backs a yes/no prompt whose title and message come from the caller, while the button captions
 * are read from the localization service at construction. Each command reports the choice through
 * CloseDialog, true for yes and false for no.
 */
using System;

namespace PDFOrganizerWindows.Dialogs;

public partial class ConfirmationDialogViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _title = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _message = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _yesText = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _noText = string.Empty;

    /// <summary>
    /// Title and message are stored as given, with no null or empty check.
    /// </summary>
    public ConfirmationDialogViewModel(string title, string message)
    {
        Title = title;
        Message = message;
        YesText = PDFOrganizerWindows.Services.LocalizationManager.Instance.T("yes");
        NoText = PDFOrganizerWindows.Services.LocalizationManager.Instance.T("no");
    }

    /// <summary>
    /// Set by the host after construction; while it is null, both commands return without any
    /// effect.
    /// </summary>
    public Action<bool>? CloseDialog { get; set; }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Yes()
    {
        CloseDialog?.Invoke(true);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void No()
    {
        CloseDialog?.Invoke(false);
    }
}
