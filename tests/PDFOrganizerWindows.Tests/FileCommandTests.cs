// Import by drop, moves by drag and by command, selection, open, show in the
// file manager, delete, copy to a folder; each through the App's own main window and view model.
// The window's drop handlers read the Avalonia 11 IDataObject, so the drop is sent in that form.
#pragma warning disable CS0618
using Avalonia;
using Avalonia.Controls;
using Avalonia.Dialogs;
using Avalonia.Dialogs.Internal;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.VisualTree;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using Xunit;

namespace PDFOrganizerWindows.Tests;

/// <summary>
/// Tests run through the App's main window and view model on a fresh library, with classification
/// left to the local classifier. Drops are sent as raw drag events or handed to the view model's
/// handlers. Moves, selection and deletes are checked on disk, in the added-date and review stores,
/// and in the toast and status texts. xdg-open calls are caught by a shell script placed first on
/// PATH, and the folder chooser is Avalonia's managed dialog bound in a locator scope.
/// </summary>
public class FileCommandTests
{
    /// <summary>
    /// Two invoice lines followed by 300 lines mentioning invoice and payment, each with its own
    /// GUID. With this text the local classifier files the PDF under Finance &gt; Invoice.
    /// </summary>
    private static readonly string[] InvoiceText = new[] { "INVOICE No. 2024-117", "Payment due within 30 days." }
        .Concat(Enumerable.Range(0, 300).Select(_ => "Invoice payment line " + Guid.NewGuid())).ToArray();
    /// <summary>
    /// The trash under the test home, where deleted files and their .trashinfo records are looked
    /// up.
    /// </summary>
    private static readonly string Trash = Path.Combine(TestApp.Home, ".local", "share", "Trash");

    private static string T(string key, params object[] args) => LocalizationManager.Instance.T(key, args);
    private static string Folder(PDFCategory c) => c.FolderName(LocalizationManager.Instance.CurrentLanguage);
    private static string Folder(PDFSubcategory s) => s.FolderName(LocalizationManager.Instance.CurrentLanguage);
    /// <summary>
    /// Eight hex characters of a new GUID plus ".pdf". Tests that look in the shared trash use it,
    /// so their names do not meet.
    /// </summary>
    private static string UniqueName() => Guid.NewGuid().ToString("N")[..8] + ".pdf";

    /// <summary>The App's main window on the given library with the local classifier.</summary>
    private static async Task<(MainWindow, MainWindowViewModel)> Open(string library)
    {
        // The provider is stored before the window starts, so the window starts with no AI
        // provider set.
        new SettingsStore().ActiveProvider = AIProvider.None;
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        await vm.ApplyLibraryFolderAsync(library);
        return (window, vm);
    }

    [AvaloniaFact]
    public async Task Drop_on_the_window_shows_the_overlay_and_copies_pdfs_of_files_and_folders_into_category_folders()
    {
        var library = TestApp.NewFolder("drop");
        var (window, vm) = await Open(library);
        var inbox = TestApp.NewFolder("inbox");
        var invoice = Pdfs.Write(Path.Combine(inbox, "march.pdf"), InvoiceText);
        // note.pdf sits in a subfolder that is dropped as a folder. readme.txt is dropped too, and
        // only PDFs are imported from it.
        Pdfs.Write(Path.Combine(inbox, "sub", "note.pdf"), "short note");
        File.WriteAllText(Path.Combine(inbox, "readme.txt"), "not a pdf");
        var data = new DataObject();
        data.Set(DataFormats.FileNames, new[] { invoice, Path.Combine(inbox, "sub"), Path.Combine(inbox, "readme.txt") });
        var overlay = window.FindControl<Border>("DropOverlay")!;
        var point = new Point(700, 400);

        // DragEnter and DragOver show the overlay, and Drop hides it.
        window.DragDrop(point, RawDragEventType.DragEnter, data, DragDropEffects.Copy, RawInputModifiers.None);
        window.DragDrop(point, RawDragEventType.DragOver, data, DragDropEffects.Copy, RawInputModifiers.None);
        Assert.True(overlay.IsVisible);
        window.DragDrop(point, RawDragEventType.Drop, data, DragDropEffects.Copy, RawInputModifiers.None);
        Assert.False(overlay.IsVisible);

        // Two PDFs are added: march.pdf from the file and note.pdf from the folder. Import
        // finishes asynchronously, hence the wait for the toast.
        Assert.True(await TestApp.WaitUntil(() => vm.ToastMessage == T("dropAdded", 2)));
        var copy = Path.Combine(library, Folder(PDFCategory.Finance), Folder(PDFSubcategory.Invoice), "march.pdf");
        // Dropping copies: the source file stays in the inbox.
        Assert.True(File.Exists(copy) && File.Exists(invoice));
        Assert.True(File.Exists(Path.Combine(library, "note.pdf"))); // nothing to classify: the library root
        Assert.NotNull(new AddedDateStore().GetAddedDate(copy));
        Assert.Contains(vm.Files, f => f.Path == copy);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Drop_reports_a_duplicate_no_pdf_and_no_library()
    {
        var library = TestApp.NewFolder("dropdup");
        var (window, vm) = await Open(library);
        var inbox = TestApp.NewFolder("inbox");
        var pdf = Pdfs.Write(Path.Combine(inbox, "note.pdf"), "short note");
        var text = Path.Combine(inbox, "note.txt");
        File.WriteAllText(text, "not a pdf");

        // The second drop of the same PDF is reported as a duplicate.
        await vm.HandleDroppedFilesAsync(new[] { pdf });
        await vm.HandleDroppedFilesAsync(new[] { pdf });
        Assert.Equal(T("dropDuplicates"), vm.ToastMessage);
        await vm.HandleDroppedFilesAsync(new[] { text });
        Assert.Equal(T("dropNoPdf"), vm.ToastMessage);
        // With both the library and the destination cleared, a drop asks for a destination first
        // and copies nothing, so the library ends with the one PDF from the first drop.
        await vm.ApplyLibraryFolderAsync("");
        vm.DestinationPath = "";
        await vm.HandleDroppedFilesAsync(new[] { pdf });
        Assert.Equal(T("selectDestinationFirst"), vm.ToastMessage);

        Assert.Single(Directory.GetFiles(library, "*.pdf", SearchOption.AllDirectories));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Dragging_a_card_onto_a_tree_node_moves_the_file_with_its_added_date_and_not_onto_itself()
    {
        var library = TestApp.NewFolder("tree");
        var invoices = Path.Combine(library, Folder(PDFCategory.Finance), Folder(PDFSubcategory.Invoice));
        // A different a.pdf already sits in the target folder, so the moved file must take another
        // name.
        Pdfs.Write(Path.Combine(invoices, "a.pdf"), "another a.pdf of another size");
        var a = Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        var added = new DateTime(2020, 5, 17, 10, 0, 0, DateTimeKind.Utc);
        new AddedDateStore().SetAddedDate(a, added);
        var (window, vm) = await Open(library);
        // The folders are synced and the library reapplied, so the tree has the Finance_Invoice
        // node.
        vm.SyncCategoriesWithFolder();
        await vm.ApplyLibraryFolderAsync(library);
        var node = vm.CategoryTree.SelectMany(n => n.Children).Single(n => n.CategoryId == "Finance_Invoice");

        // The result is the count of files moved, here 1.
        Assert.Equal(1, await vm.MoveDroppedFilesToCategoryAsync(new[] { a }, node));

        var moved = Path.Combine(invoices, "a (1).pdf"); // the plain name holds a different file
        Assert.True(File.Exists(moved) && !File.Exists(a));
        Assert.Equal(T("toastMoved", Folder(PDFSubcategory.Invoice)), vm.ToastMessage);
        // The added date moves with the file and is cleared for the old path.
        Assert.Equal(added, new AddedDateStore().GetAddedDate(moved)!.Value.ToUniversalTime());
        Assert.Null(new AddedDateStore().GetAddedDate(a));
        Assert.Contains(vm.Files, f => f.Path == moved && f.Subcategory == PDFSubcategory.Invoice);

        // A file already in the target folder is not moved again: the count is 0 and fileAlreadyIn
        // is shown.
        Assert.Equal(0, await vm.MoveDroppedFilesToCategoryAsync(new[] { moved }, node));
        Assert.Equal(T("fileAlreadyIn", Folder(PDFSubcategory.Invoice)), vm.ToastMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Dragging_onto_an_AI_tile_moves_to_its_category_and_the_Other_tile_refuses()
    {
        var library = TestApp.NewFolder("tiles");
        var a = Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        var (window, vm) = await Open(library);

        // The Other tile refuses the drop. The count is 0 and the file stays where it was.
        Assert.Equal(0, await vm.MoveDroppedFilesToAiCategoryAsync(new[] { a }, new CategoryStatItem("Other", "📁", 0, "#888888", 1, PDFCategory.Other)));
        Assert.True(File.Exists(a));
        // The Tech tile is taken from AiCategoryStats, and the file moves into the Tech folder.
        Assert.Equal(1, await vm.MoveDroppedFilesToAiCategoryAsync(new[] { a }, vm.AiCategoryStats.Single(s => s.Category == PDFCategory.Tech)));

        Assert.True(File.Exists(Path.Combine(library, Folder(PDFCategory.Tech), "a.pdf")));
        Assert.Equal(T("toastMoved", Folder(PDFCategory.Tech)), vm.ToastMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Move_selected_goes_to_a_category_a_subcategory_a_custom_category_and_its_subcategory()
    {
        var library = TestApp.NewFolder("movesel");
        Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        var (window, vm) = await Open(library);
        // UniqueName()[..8] is its eight hex characters, so each run registers its own custom
        // category and subcategory names.
        var (custom, drafts) = ("Projects " + UniqueName()[..8], "Drafts " + UniqueName()[..8]);
        Directory.CreateDirectory(Path.Combine(library, custom));
        var manager = CustomCategoryManager.Load();
        manager.AddCustomCategory(custom);
        manager.AddCustomSubcategory(drafts, custom);

        // Selects the one listed file, runs the move, checks the selection was cleared, and
        // returns the file's new path. Each call starts from where the previous move left the
        // file.
        async Task<string> MoveSelected(Func<Task> move)
        {
            vm.ToggleFileSelectionCommand.Execute(vm.Files.Single());
            await move();
            Assert.Equal(0, vm.SelectedCount);
            return vm.Files.Single().Path;
        }

        // A category moves the file to the category's folder, and a subcategory to the folder
        // under its parent category.
        Assert.Equal(Path.Combine(library, Folder(PDFCategory.Legal), "a.pdf"), await MoveSelected(() => vm.MoveSelectedAsync(PDFCategory.Legal)));
        Assert.Equal(Path.Combine(library, Folder(PDFCategory.Finance), Folder(PDFSubcategory.Invoice), "a.pdf"),
            await MoveSelected(() => vm.MoveSelectedAsync(PDFSubcategory.Invoice)));
        // The last two moves go to the custom category folder and then to its subcategory folder,
        // which did not exist before the move.
        Assert.Equal(Path.Combine(library, custom, "a.pdf"), await MoveSelected(() => vm.MoveSelectedToCustomCategoryCommand.ExecuteAsync(custom)));
        var last = await MoveSelected(() => vm.MoveSelectedToCustomSubcategoryCommand.ExecuteAsync(drafts));
        Assert.Equal(Path.Combine(library, custom, drafts, "a.pdf"), last);
        Assert.True(File.Exists(last));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Selecting_by_card_tap_or_command_updates_the_count_and_delete_selected()
    {
        var library = TestApp.NewFolder("select");
        Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        Pdfs.Write(Path.Combine(library, "b.pdf"), "beta");
        var (window, vm) = await Open(library);

        // Both ways of selecting add to the same count, and two selected files show the delete
        // button with its count.
        vm.FileCards[0].ToggleSelectionCommand.Execute(null); // what a tap on the card runs
        vm.ToggleFileSelectionCommand.Execute(vm.Files[1]);
        // Selecting again with each way clears both files, and the delete button hides.
        Assert.Equal((2, true, T("deleteSelected", 2)), (vm.SelectedCount, vm.ShowDeleteSelected, vm.DeleteSelectedLabel));
        vm.FileCards[0].ToggleSelectionCommand.Execute(null);
        vm.ToggleFileSelectionCommand.Execute(vm.Files[1]);
        Assert.Equal((0, false), (vm.SelectedCount, vm.ShowDeleteSelected));
        window.Close();
    }

    /// <summary>Runs the action with a stand-in xdg-open first on PATH; returns the arguments of its call.</summary>
    private static async Task<string[]> XdgOpenArguments(Action action)
    {
        // The script writes its arguments one per line to a .part file and renames it when done,
        // so the log appears only when complete. It is given user execute rights to run.
        var bin = TestApp.NewFolder("bin");
        var (script, log) = (Path.Combine(bin, "xdg-open"), Path.Combine(bin, "arguments"));
        File.WriteAllText(script, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{log}.part' && mv '{log}.part' '{log}'\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        // The folder goes first on PATH, so the command is found there. PATH is restored in
        // finally even when the action throws.
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try { action(); }
        finally { Environment.SetEnvironmentVariable("PATH", path); }
        // The program starts the process on its own, so this waits for the log to appear.
        Assert.True(await TestApp.WaitUntil(() => File.Exists(log)));
        return File.ReadAllLines(log);
    }

    [AvaloniaFact]
    public async Task Double_click_on_the_thumbnail_hands_the_file_to_xdg_open()
    {
        var library = TestApp.NewFolder("open");
        var pdf = Pdfs.Write(Path.Combine(library, "my report.pdf"), "alpha");
        var (window, vm) = await Open(library);
        // Once the thumbnail is in, both clicks land on its image, where the mouse stays.
        Assert.True(await TestApp.WaitUntil(() => vm.FileCards.Single().Thumbnail != null));
        window.UpdateLayout();
        var card = window.GetVisualDescendants().OfType<Controls.FileCardView>().Single();
        // The point is the card's horizontal centre, 60 pixels down, which lands on the thumbnail
        // image.
        var thumbnail = card.TranslatePoint(new Point(card.Bounds.Width / 2, 60), window)!.Value;

        Assert.Equal(new[] { pdf }, await XdgOpenArguments(() =>
        {
            // A lone click first and a pause past the double-click time: once the pointer's paths
            // have run, the next two clicks land within that time even on a busy machine.
            for (var click = 0; click < 3; click++) // a click toggles the card's selection and overlay
            {
                // A 600 ms pause after the lone first click puts the next two clicks into one
                // double-click that opens the file.
                if (click == 1)
                    Thread.Sleep(600);
                window.UpdateLayout();
                AvaloniaHeadlessPlatform.ForceRenderTimerTick(); // input hits what was last drawn
                window.MouseDown(thumbnail, MouseButton.Left);
                window.MouseUp(thumbnail, MouseButton.Left);
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            }
        }));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Show_in_file_manager_hands_the_files_folder_to_xdg_open()
    {
        // The folder name has a space, so the argument must reach xdg-open as one item.
        var library = TestApp.NewFolder("show dir");
        Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        var (window, vm) = await Open(library);

        // The command passes the file's folder, not the file itself.
        Assert.Equal(new[] { library }, await XdgOpenArguments(() => vm.FileCards.Single().ShowInExplorerCommand.Execute(null)));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Delete_moves_the_file_to_the_trash_and_out_of_the_stores()
    {
        var library = TestApp.NewFolder("delete");
        var name = UniqueName();
        var pdf = Pdfs.Write(Path.Combine(library, name), "alpha");
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", pdf);
        var (window, vm) = await Open(library);

        // The card's delete command moves the file to the trash and clears it from both stores and
        // from the list.
        vm.FileCards.Single().DeleteCommand.Execute(null); // the card's context menu

        Assert.True(File.Exists(Path.Combine(Trash, "files", name)) && !File.Exists(pdf));
        // The trash record holds the original path as a "Path=" line.
        Assert.Contains("Path=" + pdf + "\n", File.ReadAllText(Path.Combine(Trash, "info", name + ".trashinfo")));
        Assert.False(new NeedsReviewStore().NeedsReview(pdf));
        Assert.Null(new AddedDateStore().GetAddedDate(pdf));
        Assert.Empty(vm.Files);
        Assert.Equal(T("toastDeleted"), vm.ToastMessage);
        window.Close();
    }

    [Fact]
    public void The_trash_keeps_same_named_files_apart_and_refuses_a_missing_file()
    {
        var name = UniqueName();
        var first = Pdfs.Write(Path.Combine(TestApp.NewFolder("one"), name), "one");
        var second = Pdfs.Write(Path.Combine(TestApp.NewFolder("two"), name), "two");

        // The first delete keeps the name. The same name from another folder becomes "name
        // (1).pdf" with a matching .trashinfo record.
        Assert.True(FileOperationsService.DeleteToRecycleBin(first));
        Assert.True(FileOperationsService.DeleteToRecycleBin(second));
        // The second file is already gone, so deleting it again returns false.
        Assert.False(FileOperationsService.DeleteToRecycleBin(second));

        Assert.True(File.Exists(Path.Combine(Trash, "files", name)));
        Assert.True(File.Exists(Path.Combine(Trash, "files", name[..^4] + " (1).pdf")));
        Assert.True(File.Exists(Path.Combine(Trash, "info", name[..^4] + " (1).pdf.trashinfo")));
    }

    [AvaloniaFact]
    public async Task Delete_selected_trashes_the_selected_files_only()
    {
        var library = TestApp.NewFolder("delsel");
        var keep = Pdfs.Write(Path.Combine(library, "keep.pdf"), "alpha");
        var name = UniqueName();
        var gone = Pdfs.Write(Path.Combine(library, name), "beta");
        var (window, vm) = await Open(library);

        // While the trash can't be made, nothing is recycled: the file stays listed, no toast.
        Directory.Move(Directory.CreateDirectory(Trash).FullName, Trash + ".away");
        File.WriteAllText(Trash, "");
        vm.ToggleFileSelectionCommand.Execute(vm.Files.Single(f => f.Path == gone));
        vm.DeleteSelectedCommand.Execute(null);
        // The real trash is put back before the asserts. The file is still on disk and listed, and
        // no delete toast was shown.
        File.Delete(Trash);
        Directory.Move(Trash + ".away", Trash);
        Assert.Equal(2, vm.Files.Count);
        Assert.True(File.Exists(gone) && vm.ToastMessage != T("toastDeleted"));

        // The file is selected again, and with the trash restored the delete goes through.
        vm.ToggleFileSelectionCommand.Execute(vm.Files.Single(f => f.Path == gone));
        vm.DeleteSelectedCommand.Execute(null);

        Assert.Equal(keep, vm.Files.Single().Path);
        Assert.True(File.Exists(keep) && !File.Exists(gone) && File.Exists(Path.Combine(Trash, "files", name)));
        // Only the selected file is trashed, and the selection count returns to 0.
        Assert.Equal((0, T("toastDeleted")), (vm.SelectedCount, vm.ToastMessage));
        window.Close();
    }

    /// <summary>
    /// Avalonia's managed folder dialog, the one the program shows on Linux, for the headless window;
    /// bound in a locator scope that ends when the result is disposed.
    /// </summary>
    private static IDisposable ManagedFolderDialog()
    {
        // AvaloniaLocator's EnterScope is called through reflection. The registrations below then
        // live only in the returned scope.
        var scope = (IDisposable)typeof(AvaloniaLocator).GetMethod("EnterScope")!.Invoke(null, null)!;
        var builder = AppBuilder.Configure<App>().UseManagedSystemDialogs();
        // Running the builder's after-setup callback registers the managed system dialogs in that
        // scope.
        builder.AfterSetupCallback(builder);
        return scope;
    }

    [AvaloniaFact]
    public async Task Copy_to_folder_copies_the_selected_files_or_all_to_the_folder_chosen_in_the_dialog()
    {
        var library = TestApp.NewFolder("copy");
        var a = Pdfs.Write(Path.Combine(library, "a.pdf"), "alpha");
        Pdfs.Write(Path.Combine(library, "b.pdf"), "beta");
        var (window, vm) = await Open(library);
        var target = TestApp.NewFolder("copies");
        using var dialog = ManagedFolderDialog();

        async Task CopyToTarget()
        {
            // Starts the copy, finds the chooser window it opens, goes to the target folder and
            // accepts. The command is awaited after that.
            var copying = vm.OrganizeToFolderCommand.ExecuteAsync(null);
            var chooser = (ManagedFileChooserViewModel)(await TestApp.OpenWindow<Window>()).DataContext!;
            chooser.Navigate(target);
            chooser.Ok();
            await copying;
        }

        vm.ToggleFileSelectionCommand.Execute(vm.Files.Single(f => f.Path == a));
        await CopyToTarget();
        Assert.Equal(new[] { "a.pdf" }, Directory.GetFiles(target).Select(Path.GetFileName));
        // With one file selected, only that file is copied, and the status reports a count of 1.
        Assert.Equal(T("copyComplete", 1, target), vm.StatusMessage);

        vm.ToggleFileSelectionCommand.Execute(vm.Files.Single(f => f.Path == a)); // nothing selected: all
        await CopyToTarget();
        // With nothing selected, every listed file is copied. a.pdf exists already, so its second
        // copy becomes "a (1).pdf", and the source stays in place.
        Assert.Equal(new[] { "a (1).pdf", "a.pdf", "b.pdf" }, Directory.GetFiles(target).Select(Path.GetFileName).Order());
        Assert.True(File.Exists(a));

        File.Delete(Path.Combine(library, "b.pdf")); // gone from disk, still listed: its copy fails
        await CopyToTarget();
        // b.pdf is still listed but gone from disk, so its copy fails and the count is only a's 1.
        Assert.Equal(T("copyComplete", 1, target), vm.StatusMessage);
        window.Close();
    }
}
