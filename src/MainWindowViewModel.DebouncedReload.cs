/*
 * Debounces a library reload. A background task waits 350 ms, then moves to the UI thread, where
 * it syncs categories with the folder, reloads the library and refreshes the category names, tree,
 * files and counts. It then starts the book check and the content index. Cancelling the token, or
 * a scan or analysis in progress, skips the whole reload.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.ViewModels;

namespace PDFOrganizerWindows
{
    /// <summary>
    /// MainWindowViewModel - Core ViewModel cho ứng dụng PDF Organizer.
    /// </summary>
    public partial class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Chờ 350ms rồi nạp lại thư viện trên UI thread (bỏ qua nếu đã hủy hoặc đang quét).
        /// </summary>
        private void ScheduleLibraryReload(CancellationToken token)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // Task.Delay throws OperationCanceledException if the token is cancelled
                    // during the wait, and the catch below absorbs it so the fire-and-forget task
                    // ends quietly.
                    await Task.Delay(350, token);
                    if (token.IsCancellationRequested) return;

                    await Dispatcher.UIThread.InvokeAsync(async () =>
                    {
                        // Checked again on the UI thread because cancellation or a scan may have
                        // begun while this call was queued.
                        if (token.IsCancellationRequested ||
                            ScanState is ScanState.Scanning or ScanState.Analyzing) return;

                        SyncCategoriesWithFolder();
                        await _pdfLibraryService.LoadLibraryAsync();
                        // The refreshes come after the awaited load so they read the freshly
                        // loaded files.
                        RefreshCategoryNames();
                        RefreshCategoryTree();
                        RefreshFiles();
                        RaiseCategoryCountsChanged();
                        StartBookCheck();
                        StartContentIndex();
                    });
                }
                catch (OperationCanceledException) { }
            });
        }
    }
}
