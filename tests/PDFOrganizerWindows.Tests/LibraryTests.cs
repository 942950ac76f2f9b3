/*
 * Checks that the JSON stores under AppData\PDFSort leave a file they cannot parse untouched, that
 * a cleared review flag survives the activation reload, that a scan into a destination makes its
 * MyPDF folder the library with a category tree, and that the add-category dialog creates the
 * folder. The window tests use the window and view model from TestApp.StartMainWindow and wait
 * with TestApp.WaitUntil, because loading and reloading finish after the calls that start them.
 */
using Avalonia.Headless.XUnit;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class LibraryTests
{
    /// <summary>
    /// Invoice wording that the scan test pads with 300 more unique lines, so the file is large
    /// enough to be classified by its content.
    /// </summary>
    private static readonly string[] InvoiceText =
    {
        "INVOICE No. 2024-117", "Payment due within 30 days.", "Invoice total 1,250.00 EUR incl. tax.",
    };

    [Fact]
    public void A_stored_file_that_cannot_be_read_is_kept_and_not_overwritten_by_the_next_change()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFSort");
        // Swaps one store's file for broken JSON, runs a change through the store and asserts that
        // the broken text is still there. It then puts back the earlier content, or deletes the
        // file if there was none.
        void Unreadable(string name, Action change, Type? cached = null)
        {
            var path = Path.Combine(folder, name);
            // Captured before the overwrite so the real file can be restored in the finally block.
            var saved = File.Exists(path) ? File.ReadAllText(path) : null;
            // A store that keeps its map for the process reads the file afresh, as at a start.
            var cache = cached?.GetField("_cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            File.WriteAllText(path, "{ \"one\": broken");
            // Clearing the static map makes the next call load from disk and meet the broken file.
            cache?.SetValue(null, null);
            try
            {
                change();
                Assert.Equal("{ \"one\": broken", File.ReadAllText(path));
            }
            finally
            {
                if (saved is null) File.Delete(path); else File.WriteAllText(path, saved);
                // Cleared again so later code does not keep a map built while the file was broken.
                cache?.SetValue(null, null);
            }
        }

        // The settings and custom-category stores get no type, so no cache is reset for them.
        Unreadable("settings.json", () => new SettingsStore().Theme = ThemeMode.Dark);
        Unreadable("custom_categories.json", () => CustomCategoryManager.Load().AddCustomCategory("Kept"));
        Unreadable("needs_review.json", () => new NeedsReviewStore().SetNeedsReview(true, "x", "/kept.pdf"), typeof(NeedsReviewStore));
        Unreadable("added_dates.json", () => new AddedDateStore().SetAddedDate("/kept.pdf", DateTime.Now), typeof(AddedDateStore));
    }

    [AvaloniaFact]
    public async Task Mark_as_reviewed_stays_cleared_after_the_activation_reload()
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        var library = TestApp.NewFolder("lib");
        var path = Pdfs.Write(Path.Combine(library, "scan.pdf"), "unreadable");
        // The flag is stored before the library loads, so the loaded file model comes in already
        // marked.
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", path);
        await vm.ApplyLibraryFolderAsync(library);
        var file = Assert.Single(vm.Files, f => f.Path == path);
        Assert.True(file.NeedsReview);

        vm.MarkAsReviewedCommand.Execute(file);
        var marked = vm.Files.Single(f => f.Path == path);
        Assert.False(marked.NeedsReview);
        vm.OnWindowActivated();

        // The reload replaces the file models, so a different instance shows that the flag was
        // read back from the store.
        Assert.True(await TestApp.WaitUntil(() => !ReferenceEquals(vm.Files.Single(f => f.Path == path), marked)));
        Assert.False(vm.Files.Single(f => f.Path == path).NeedsReview);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Scan_into_destination_becomes_the_library_with_its_tree_and_a_rescan_keeps_it_listed()
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        var oldLibrary = TestApp.NewFolder("old");
        Pdfs.Write(Path.Combine(oldLibrary, "old.pdf"), "old library file");
        await vm.ApplyLibraryFolderAsync(oldLibrary);
        vm.SyncCategoriesWithFolder(); // as an activation does: no Finance folder, no Finance node
        var scanRoot = TestApp.NewFolder("inbox");
        // A folder of the scan root is no category of the library.
        Pdfs.Write(Path.Combine(scanRoot, "sub", "march.pdf"), InvoiceText.Concat(Enumerable.Range(0, 300).Select(_ => "Invoice payment line " + Guid.NewGuid())).ToArray());
        vm.ScanRoot = scanRoot;
        vm.DestinationPath = TestApp.NewFolder("dest");
        // Scanning into a destination creates a MyPDF folder inside it, and that folder becomes
        // the library.
        var libraryRoot = Path.Combine(vm.DestinationPath, "MyPDF");
        bool TreeHasInvoices() => vm.CategoryTree.SingleOrDefault(n => n.Name == PDFCategory.Finance.FolderName(LocalizationManager.Instance.CurrentLanguage))?
            .Children.Any(n => n.Name == PDFSubcategory.Invoice.FolderName(LocalizationManager.Instance.CurrentLanguage)) == true;

        await vm.ScanLibraryCommand.ExecuteAsync(null);
        Assert.True(TreeHasInvoices());
        // Scanning the same root again must not add the already organized file a second time; the
        // Single below fails if it did.
        await vm.ScanLibraryCommand.ExecuteAsync(null); // the file is already in the library
        var organized = Assert.Single(vm.Files);
        vm.OnWindowActivated();

        Assert.True(await TestApp.WaitUntil(() => !ReferenceEquals(vm.Files.SingleOrDefault(), organized)));
        Assert.StartsWith(libraryRoot, Assert.Single(vm.Files).Path);
        Assert.True(TreeHasInvoices());
        // The scan root's "sub" folder must not turn into a category node.
        Assert.DoesNotContain(vm.CategoryTree, n => n.Name == "sub");
        window.Close();
    }

    [AvaloniaFact]
    public async Task Add_category_through_its_dialog_reports_added_and_makes_the_folder()
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        var library = TestApp.NewFolder("cats");
        await vm.ApplyLibraryFolderAsync(library);

        var adding = vm.AddCategoryCommand.ExecuteAsync(null);
        var dialog = (InputDialogViewModel)(await TestApp.OpenWindow<InputDialog>()).DataContext!;
        // The surrounding spaces are trimmed, so the status text and the new folder use "Receipts
        // 2024".
        dialog.InputText = "  Receipts 2024 ";
        dialog.OkCommand.Execute(null);
        await adding;

        Assert.Equal(LocalizationManager.Instance.T("categoryAdded", "Receipts 2024"), vm.StatusMessage);
        Assert.Contains("Receipts 2024", vm.CategoryNames);
        Assert.True(Directory.Exists(Path.Combine(library, "Receipts 2024")));
        window.Close();
    }
}
