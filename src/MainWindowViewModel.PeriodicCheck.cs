/*
 * Polls the library every two seconds on a background loop until the token is cancelled. Each pass
 * runs on the UI thread and syncs categories, reloads the library and refreshes the category
 * names, tree, files and counts. A pass is skipped while the previous one is still running, during
 * scanning or analysing, or when the library path is blank or missing. Unlike the debounced
 * reload, it never starts the book check or content index.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using PDFOrganizerWindows.ViewModels;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows
{
    /// <summary>
    /// PeriodicCheck - Scheduler kiểm tra định kỳ.
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// Cứ 2 giây nạp lại thư viện một lần cho đến khi hủy.
        /// Bỏ qua lượt nếu lượt trước chưa xong, đang quét, hoặc thư mục gốc không tồn tại.
        /// </summary>
        private void StartPeriodicCheck(CancellationToken token)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        // Cancellation during the wait throws OperationCanceledException, and the
                        // outer catch ends the loop; the check that follows covers cancellation
                        // arriving just as the delay finishes.
                        await Task.Delay(2000, token);
                        if (token.IsCancellationRequested) break;

                        // Awaiting the dispatched pass means the next two-second wait starts only
                        // after this pass completes.
                        await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            if (token.IsCancellationRequested || _isPeriodicCheckRunning ||
                                ScanState is ScanState.Scanning or ScanState.Analyzing) return;
                            if (string.IsNullOrWhiteSpace(_pdfLibraryService.LibraryPath) ||
                                !Directory.Exists(_pdfLibraryService.LibraryPath)) return;

                            // Set before the first await, so a second pass entering while
                            // LoadLibraryAsync is pending returns at the guard above.
                            _isPeriodicCheckRunning = true;
                            try
                            {
                                SyncCategoriesWithFolder();
                                await _pdfLibraryService.LoadLibraryAsync();
                                RefreshCategoryNames();
                                RefreshCategoryTree();
                                RefreshFiles();
                                RaiseCategoryCountsChanged();
                            }
                            catch (Exception ex)
                            {
                                // A failed pass is logged and skipped, so the loop keeps polling.
                                AppLogger.Error("PeriodicCheck", ex);
                            }
                            finally
                            {
                                // Cleared in finally so a failed load cannot leave the flag set
                                // and block every later pass.
                                _isPeriodicCheckRunning = false;
                            }
                        });
                    }
                }
                catch (OperationCanceledException) { }
            });
        }
    }
}
