/*
 * Drives a file card's pointer behaviour: hovering for two seconds opens a large preview popup,
 * and leaving both the card and the popup closes it after a short grace period. Pressing the left
 * button and moving more than 8 pixels starts a drag of file paths, a tap toggles selection, and a
 * double tap asks the main window's view model to open the file. The shared pointer and drag flags
 * are read by both timers and by the tap handler, so a drag suppresses preview opening and closing
 * as well as selection.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using PDFOrganizerWindows.ViewModels;

namespace PDFOrganizerWindows.Controls;

public partial class FileCardView : UserControl
{
    /// <summary>
    /// Set on every drag payload so a drop handler can tell a drag started from a card apart from
    /// files dropped in from outside.
    /// </summary>
    internal const string CustomDragFormat = "application/x-pdfsort-internal";

    private readonly DispatcherTimer _hoverTimer;
    private readonly DispatcherTimer _closeTimer;
    private bool _isPointerInside;
    private bool _isPointerOverPreview;
    private bool _isPointerPressed;
    private bool _isDragging;
    private Point _pressStart;

    private FileCardViewModel? Vm => DataContext as FileCardViewModel;

    public FileCardView()
    {
        InitializeComponent();
        _hoverTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
        _hoverTimer.Tick += (_, _) =>
        {
            _hoverTimer.Stop();
            if (_isPointerInside && !_isDragging)
            {
                PreviewPopup.IsOpen = true;
            }
        };
        // The 300 ms delay lets the pointer cross the gap from the card to the popup; entering the
        // popup stops this timer before it ticks.
        _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        _closeTimer.Tick += (_, _) =>
        {
            _closeTimer.Stop();
            if (!_isPointerInside && !_isPointerOverPreview && !_isDragging)
            {
                PreviewPopup.IsOpen = false;
            }
        };
        // Clearing the flag on open and close keeps a stale value from an earlier popup from
        // blocking the next close.
        PreviewPopup.Opened += (_, _) => _isPointerOverPreview = false;
        PreviewPopup.Closed += (_, _) => _isPointerOverPreview = false;
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            _isPointerPressed = true;
            _isDragging = false;
            _pressStart = e.GetPosition(this);
        }
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_isPointerPressed || _isDragging)
        {
            return;
        }
        var pos = e.GetPosition(this);
        var dx = pos.X - _pressStart.X;
        var dy = pos.Y - _pressStart.Y;
        // Squared distance is compared with 64, so the threshold is 8 pixels: dx 6 and dy 6 give
        // 72 and start a drag, while dx 5 and dy 5 give 50 and do not.
        if (dx * dx + dy * dy > 64)
        {
            StartDrag(e);
        }
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        _isPointerPressed = false;
        _isDragging = false;
    }

    private async void StartDrag(PointerEventArgs e)
    {
        if (Vm is null)
        {
            return;
        }
        // Set before the popup closes and the drag runs, so the timer ticks and OnTapped skip
        // their work while the drag is in progress.
        _isDragging = true;
        _hoverTimer.Stop();
        _closeTimer.Stop();
        _isPointerOverPreview = false;
        PreviewPopup.IsOpen = false;

        var window = TopLevel.GetTopLevel(this) as Window;
        var paths = new List<string> { Vm.Path };
        // Without a main window view model only this card's own path is dragged; otherwise that
        // view model supplies the path list and is told the drag has begun.
        if (window?.DataContext is MainWindowViewModel vm)
        {
            paths = vm.GetDragPathsForFile(Vm.File);
            vm.BeginInternalDrag(paths);
        }

        var payload = new DataObject();
        payload.Set(DataFormats.Files, paths);
        payload.Set(DataFormats.FileNames, paths);
        payload.Set(CustomDragFormat, true);

        // The drag is awaited, so the finally block runs once the drop is done; it pairs
        // EndInternalDrag with BeginInternalDrag even if DoDragDrop throws, and clears the flags
        // that a release taken by the drag loop never cleared.
        try
        {
            await DragDrop.DoDragDrop(e, payload, DragDropEffects.Copy | DragDropEffects.Move);
        }
        finally
        {
            _isPointerPressed = false;
            _isDragging = false;
            if (window?.DataContext is MainWindowViewModel vm2)
            {
                vm2.EndInternalDrag();
            }
        }
    }

    private void OnTapped(object? sender, TappedEventArgs e)
    {
        if (_isDragging || Vm is null)
        {
            return;
        }
        Vm.ToggleSelectionCommand.Execute(null);
    }

    private void OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (Vm is null)
        {
            return;
        }
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window?.DataContext is MainWindowViewModel vm)
        {
            vm.OpenFileCommand.Execute(Vm.File);
        }
    }

    private void OnPointerEnter(object? sender, PointerEventArgs e)
    {
        _isPointerInside = true;
        _closeTimer.Stop();
        _hoverTimer.Start();
    }

    private void OnPointerLeave(object? sender, PointerEventArgs e)
    {
        _isPointerInside = false;
        _hoverTimer.Stop();
        SchedulePreviewClose();
    }

    private void OnPreviewPointerEnter(object? sender, PointerEventArgs e)
    {
        _isPointerOverPreview = true;
        _closeTimer.Stop();
    }

    private void OnPreviewPointerLeave(object? sender, PointerEventArgs e)
    {
        _isPointerOverPreview = false;
        SchedulePreviewClose();
    }

    private void SchedulePreviewClose()
    {
        // No close is scheduled while the popup is already shut or the pointer is still over the
        // card or the popup; any pending close is cancelled instead.
        if (!PreviewPopup.IsOpen || _isPointerInside || _isPointerOverPreview || _isDragging)
        {
            _closeTimer.Stop();
            return;
        }
        _closeTimer.Start();
    }
}
