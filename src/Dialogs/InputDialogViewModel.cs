/*
 * Backs the text-input dialog: title, prompt, placeholder and button captions are set once by the
 * constructor. Ok rejects an entry that is blank after trimming with the localized "enterName"
 * error; otherwise it reports true through CloseDialog. Cancel reports false without validating.
 */
using System;

namespace PDFOrganizerWindows.Dialogs;

public partial class InputDialogViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _inputText = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _errorMessage = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private bool _hasError;

    public InputDialogViewModel(string title, string prompt, string placeholder = "", string okText = "OK", string cancelText = "Cancel")
    {
        Title = title;
        Prompt = prompt;
        Placeholder = placeholder;
        OkText = okText;
        CancelText = cancelText;
    }

    public string Title { get; }
    public string Prompt { get; }
    public string Placeholder { get; }
    public string OkText { get; }
    public string CancelText { get; }

    public Action<bool>? CloseDialog { get; set; }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Ok()
    {
        if (string.IsNullOrWhiteSpace(InputText))
        {
            ErrorMessage = PDFOrganizerWindows.Services.LocalizationManager.Instance.T("enterName");
            HasError = true;
            return;
        }

        CloseDialog?.Invoke(true);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Cancel()
    {
        CloseDialog?.Invoke(false);
    }
}
