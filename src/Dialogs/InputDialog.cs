/*
 * A modal text-input window: the view model's CloseDialog callback calls OnClose, which records
 * the typed text or null and closes. ShowDialogAsync opens the window and returns a task that
 * completes with that result, and OnClosed completes it with null if the window closes any other
 * way.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace PDFOrganizerWindows.Dialogs;

/// <summary>
/// 通用输入对话框。
/// </summary>
public partial class InputDialog : Window
{
    private readonly InputDialogViewModel _viewModel;
    private readonly TaskCompletionSource<string?> _tcs = new();

    public InputDialog() : this(string.Empty, string.Empty) { }

    public InputDialog(
        string title,
        string prompt,
        string placeholder = "",
        string initialValue = "",
        string okText = "OK",
        string cancelText = "Cancel")
    {
        InitializeComponent();

        _viewModel = new InputDialogViewModel(title, prompt, placeholder, okText, cancelText)
        {
            InputText = initialValue,
            CloseDialog = OnClose
        };

        DataContext = _viewModel;
    }

    /// <summary>
    /// 关闭对话框并返回结果。
    /// </summary>
    private void OnClose(bool confirmed)
    {
        if (confirmed)
        {
            // The result is set before Close, so OnClosed's TrySetResult leaves it unchanged.
            _tcs.SetResult(_viewModel.InputText);
        }
        else
        {
            _tcs.SetResult(null);
        }

        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        // TrySetResult keeps any result OnClose already set.
        _tcs.TrySetResult(null);
        base.OnClosed(e);
    }

    /// <summary>
    /// 显示对话框并异步等待用户输入。
    /// 用户确认时返回输入文本，取消时返回 null。
    /// </summary>
    public Task<string?> ShowDialogAsync(Window owner)
    {
        // The caller awaits _tcs, not the task ShowDialog returns.
        ShowDialog(owner);
        return _tcs.Task;
    }
}
