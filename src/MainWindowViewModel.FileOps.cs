/*
 * Moves one PDF into a target folder and carries its per-path metadata with it. It first handles a
 * name clash and refuses a move that would leave the file in place. It then moves the file on disk
 * and re-keys the added date, page count and content index from the old path to the new one,
 * clearing review flags on both paths. Finally it swaps a rebuilt, analysed model into the library
 * and refreshes categories, tree, files and counts. Any exception becomes a status message and a
 * false result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows
{
    /// <summary>
    /// FileOps - Di chuyển file.
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// Di chuyển file vào thư mục đích, giữ ngày thêm + số trang, cập nhật danh sách và UI.
        /// </summary>
        private async Task<bool> MoveFileToFolderAsync(PDFFileModel file, string targetFolder, string displayLabel,
            PDFCategory? category, PDFSubcategory? subcategory, string? subcategoryName = null, string? customCategoryName = null)
        {
            try
            {
                Directory.CreateDirectory(targetFolder);
                string fileName = Path.GetFileName(file.Path);
                string targetPath = Path.Combine(targetFolder, fileName);

                if (File.Exists(targetPath))
                {
                    try
                    {
                        long sourceLength = new FileInfo(file.Path).Length;
                        long targetLength = new FileInfo(targetPath).Length;
                        // A same-named file of equal length counts as the same document, so the
                        // move stops with a toast. For example, 10240 and 10240 bytes stop here,
                        // while 10240 and 10300 bytes go on to a new name.
                        if (sourceLength == targetLength)
                        {
                            ShowToast(LocalizationManager.Instance.T("fileAlreadyIn", displayLabel));
                            return false;
                        }
                    }
                    catch { }
                    // Reached when the lengths differ or could not be read; the clashing path is
                    // replaced by GetUniqueTargetPath's result.
                    targetPath = GetUniqueTargetPath(targetPath);
                }

                // Full paths are compared case-insensitively, so a target that resolves to the
                // file's own location is refused before File.Move runs.
                if (string.Equals(Path.GetFullPath(file.Path), Path.GetFullPath(targetPath), StringComparison.OrdinalIgnoreCase))
                {
                    ShowToast(LocalizationManager.Instance.T("fileAlreadyIn", displayLabel));
                    return false;
                }

                File.Move(file.Path, targetPath);

                // Giữ nguyên ngày thêm của file gốc
                DateTime addedDate = _addedDateStore.GetAddedDate(file.Path) ?? file.AddedDate;
                // The date is written under the new path before the old key is dropped; the stored
                // date takes precedence over the model's own date.
                _addedDateStore.SetAddedDate(targetPath, addedDate);
                _addedDateStore.RemoveAddedDate(file.Path);
                // Flags are cleared for both paths, matching NeedsReview = false in the rebuilt
                // model.
                _needsReviewStore.RemoveNeedsReview(file.Path);
                _needsReviewStore.RemoveNeedsReview(targetPath);

                int? pageCount = _pageCountStore.GetPageCount(file.Path);
                // The count is re-keyed only when the store has one; otherwise the model's
                // existing PageCount is used below.
                if (pageCount.HasValue)
                {
                    _pageCountStore.SetPageCount(targetPath, pageCount.Value);
                    _pageCountStore.Remove(file.Path);
                }

                _contentIndex.Move(file.Path, targetPath);

                // A new model replaces the old one instead of mutating it. Id is kept so the
                // Select below can swap it in. A null category keeps the file's current one, and a
                // null subcategory becomes the enum default.
                var updated = new PDFFileModel
                {
                    Id = file.Id,
                    Path = targetPath,
                    Category = category ?? CurrentCategoryOf(file),
                    Subcategory = subcategory.GetValueOrDefault(),
                    SubcategoryName = subcategoryName,
                    CustomCategoryName = customCategoryName,
                    IsAnalyzed = true,
                    Confidence = file.Confidence,
                    NeedsReview = false,
                    ReviewReason = null,
                    AddedDate = addedDate,
                    PageCount = pageCount ?? file.PageCount,
                    ClassificationSource = file.ClassificationSource,
                    ScanState = ScanState.Done
                };

                // Rebuilds the list with only the matching Id replaced, keeping every other entry
                // in its original order.
                _pdfLibraryService.SetFiles(_pdfLibraryService.Files.Select(f => f.Id == file.Id ? updated : f));

                RefreshCategoryNames();
                RefreshCategoryTree();
                RefreshFiles();
                RaiseCategoryCountsChanged();
                ShowToast(LocalizationManager.Instance.T("toastMoved", displayLabel));
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from folder creation, the move or the metadata updates are reported
                // through StatusMessage rather than a toast.
                StatusMessage = LocalizationManager.Instance.T("errorMovingFile", ex.Message);
                return false;
            }
        }
    }
}
