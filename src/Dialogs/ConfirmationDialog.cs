/*
 * Shows a modal yes/no prompt and turns its outcome into an awaitable result. The view model's
 * CloseDialog callback settles the task with the choice, and any other close settles it with
 * false.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace PDFOrganizerWindows.Dialogs;

public partial class ConfirmationDialog : Window
{
    private readonly TaskCompletionSource<bool> _tcs = new();

    public ConfirmationDialog() : this(string.Empty, string.Empty)
    {
    }

    public ConfirmationDialog(string title, string message)
    {
        InitializeComponent();

        DataContext = new ConfirmationDialogViewModel(title, message)
        {
            CloseDialog = OnClose
        };
    }

    private void OnClose(bool confirmed)
    {
        _tcs.TrySetResult(confirmed);
        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Covers closing from the title bar, where OnClose never runs.
        _tcs.TrySetResult(false);
    }

    public Task<bool> ShowDialogAsync(Window owner)
    {
        ShowDialog(owner);
        return _tcs.Task;
    }
}
