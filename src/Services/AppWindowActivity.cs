/*
 * Tells whether any window of this app is the active one. Safe to call from any thread: the
 * window list is read on the UI thread.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace PDFOrganizerWindows.Services;

public static class AppWindowActivity
{
    public static bool IsAnyAppWindowActive()
    {
        static bool Check() =>
            Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && desktop.Windows.Any(w => w.IsActive);

        return Dispatcher.UIThread.CheckAccess() ? Check() : Dispatcher.UIThread.Invoke(Check);
    }
}
