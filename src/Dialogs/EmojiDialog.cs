/*
 * Shows a modal emoji picker and turns its outcome into an awaitable result. The view model's
 * CloseDialog callback settles the task with the emoji or null, and any other close settles it
 * with null.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace PDFOrganizerWindows.Dialogs;

public partial class EmojiDialog : Window
{
    /// <summary>
    /// Only the first TrySetResult counts, so a confirm is never overwritten by the later close.
    /// </summary>
    private readonly TaskCompletionSource<string?> _tcs = new();
    private readonly EmojiDialogViewModel _viewModel;

    public EmojiDialog() : this(string.Empty)
    {
    }

    public EmojiDialog(string title, string promptText = "", string okText = "OK", string cancelText = "Cancel", string initialValue = "📁")
    {
        InitializeComponent();

        _viewModel = new EmojiDialogViewModel(title, promptText, okText, cancelText, initialValue)
        {
            CloseDialog = OnClose
        };

        DataContext = _viewModel;
    }

    private void OnClose(bool confirmed)
    {
        if (confirmed)
        {
            _tcs.TrySetResult(_viewModel.SelectedEmoji);
        }
        else
        {
            _tcs.TrySetResult(null);
        }

        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Covers closing from the title bar, where OnClose never runs.
        _tcs.TrySetResult(null);
    }

    public Task<string?> ShowDialogAsync(Window owner)
    {
        // The caller awaits the returned task rather than this call.
        ShowDialog(owner);
        return _tcs.Task;
    }
}
