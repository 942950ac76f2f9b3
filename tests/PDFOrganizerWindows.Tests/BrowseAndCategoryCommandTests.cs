/*
 * Headless UI tests that drive the App's main window and its view model against a fresh library
 * folder, checking browsing, sorting, filtering and the tree's category commands. Each test builds
 * its folders and PDFs on disk first, records added dates and review flags in the stores, and
 * opens the window through Open, which syncs the categories with the folders. Commands that ask
 * for input are started as tasks and answered through the dialog window they open with Answer or
 * Confirm; only then is the command awaited. Results are read back from the view model's lists and
 * tree, from the disk and from the stores.
 */
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using Xunit;

namespace PDFOrganizerWindows.Tests;

// Browse, sort and filters, and the category commands of the tree's context menu.
public class BrowseAndCategoryCommandTests
{
    /// <summary>
    /// Folder names of the built-in categories depend on this language, so the tests build their
    /// expected paths from it.
    /// </summary>
    private static AppLanguage Lang => LocalizationManager.Instance.CurrentLanguage;
    /// <summary>
    /// Localized message for a key, so the status and error texts can be compared whatever the
    /// current language.
    /// </summary>
    private static string T(string key, params object[] args) => LocalizationManager.Instance.T(key, args);

    // The App's window, then a library chosen and synced with its folders as activation does; the
    // given custom subcategories are added to it.
    private static async Task<(MainWindow, MainWindowViewModel)> Open(string library, params (string Sub, string Parent)[] subs)
    {
        // The window's DataContext is the MainWindowViewModel the rest of the helper drives.
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        vm.LibraryPath = library;
        // Sync runs before the custom subcategories are recorded, and the folder is applied last,
        // so the tree built from the library includes them.
        vm.SyncCategoriesWithFolder();
        foreach (var (sub, parent) in subs)
            CustomCategoryManager.Load().AddCustomSubcategory(sub, parent);
        await vm.ApplyLibraryFolderAsync(library);
        return (window, vm);
    }

    // Answers the InputDialog the command opens: a text to accept, or null to cancel.
    private static async Task Answer(Task command, string? text)
    {
        // The caller has already started the command. This waits for the InputDialog window it
        // opens, and the command's task is awaited only after the dialog is answered, so its
        // effects are in place when this returns.
        var dialog = (InputDialogViewModel)(await TestApp.OpenWindow<InputDialog>()).DataContext!;
        if (text is null)
            dialog.CancelCommand.Execute(null);
        else
        {
            dialog.InputText = text;
            dialog.OkCommand.Execute(null);
        }
        await command;
    }

    /// <summary>
    /// Same pattern as Answer, for the yes/no ConfirmationDialog a destructive command opens.
    /// </summary>
    private static async Task Confirm(Task command, bool yes)
    {
        var dialog = (ConfirmationDialogViewModel)(await TestApp.OpenWindow<ConfirmationDialog>()).DataContext!;
        (yes ? dialog.YesCommand : dialog.NoCommand).Execute(null);
        await command;
    }

    /// <summary>
    /// File names are sorted here, so the checks do not depend on the view's current sort order.
    /// </summary>
    private static string[] Shown(MainWindowViewModel vm) => vm.Files.Select(f => f.Name).OrderBy(n => n).ToArray();

    [AvaloniaFact]
    public async Task Browse_by_tree_node_tile_and_nav_shows_their_files_and_expansion_is_recorded()
    {
        // Three Finance files are backdated by three days, and so is memo.pdf, which is also
        // flagged for review. spec.pdf gets no added date, so it is the only file the New filter
        // keeps, and memo.pdf is the only flagged one.
        var library = TestApp.NewFolder("browse");
        var finance = PDFCategory.Finance.FolderName(Lang);
        var invoices = PDFSubcategory.Invoice.FolderName(Lang);
        var old = DateTime.UtcNow.AddDays(-3);
        new AddedDateStore().SetAddedDate(Pdfs.Write(Path.Combine(library, finance, invoices, "inv.pdf"), "x"), old);
        new AddedDateStore().SetAddedDate(Pdfs.Write(Path.Combine(library, finance, "loose.pdf"), "x"), old);
        // A folder named after the enum identifier holds Invoice files too.
        new AddedDateStore().SetAddedDate(Pdfs.Write(Path.Combine(library, finance, nameof(PDFSubcategory.Invoice), "inv2.pdf"), "x"), old);
        var memo = Pdfs.Write(Path.Combine(library, "Projects", "memo.pdf"), "x");
        new AddedDateStore().SetAddedDate(memo, old);
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", memo);
        Pdfs.Write(Path.Combine(library, "Projects", "Specs", "spec.pdf"), "x");
        // Specs is recorded as a custom subcategory of Projects, so the Projects node gets a
        // single child.
        var (window, vm) = await Open(library, ("Specs", "Projects"));
        var financeNode = vm.CategoryTree.Single(n => n.Name == finance);
        var projects = vm.CategoryTree.Single(n => n.Name == "Projects");

        // Selecting a category node shows its loose files and the files of every subfolder.
        // Selecting a subcategory shows only that subfolder's files.
        vm.SelectCategoryCommand.Execute(financeNode);
        Assert.Equal(new[] { "inv.pdf", "inv2.pdf", "loose.pdf" }, Shown(vm));
        vm.SelectCategoryCommand.Execute(financeNode.Children.Single(c => c.Name == invoices));
        Assert.Equal(new[] { "inv.pdf", "inv2.pdf" }, Shown(vm));
        vm.SelectCategoryCommand.Execute(projects);
        Assert.Equal(new[] { "memo.pdf", "spec.pdf" }, Shown(vm));
        vm.SelectCategoryCommand.Execute(projects.Children.Single());
        Assert.Equal(new[] { "spec.pdf" }, Shown(vm));
        // Passing a string instead of a node is what a tile does, and it gives the same result as
        // the tree node.
        vm.SelectCategoryCommand.Execute(finance); // a tile passes its name
        Assert.Equal(new[] { "inv.pdf", "inv2.pdf", "loose.pdf" }, Shown(vm));
        vm.SelectNewFilesCommand.Execute(null);
        Assert.Equal(new[] { "spec.pdf" }, Shown(vm));
        vm.SelectNeedsReviewCommand.Execute(null);
        Assert.Equal(new[] { "memo.pdf" }, Shown(vm));
        // All Files shows the five PDFs written above and marks its navigation entry active.
        vm.SelectAllFilesCommand.Execute(null);
        Assert.Equal(5, vm.Files.Count);
        Assert.True(vm.NavAllFilesActive);

        // Each toggle flips IsExpanded and adds the node's CategoryId to ExpandedCategories or
        // removes it, so two toggles restore the starting state.
        vm.ToggleCategoryExpansionCommand.Execute(financeNode);
        Assert.True(financeNode.IsExpanded);
        Assert.Contains(financeNode.CategoryId, vm.ExpandedCategories);
        vm.ToggleCategoryExpansionCommand.Execute(financeNode);
        Assert.False(financeNode.IsExpanded);
        Assert.DoesNotContain(financeNode.CategoryId, vm.ExpandedCategories);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Sort_clicks_flip_the_direction_and_glyphs_and_filters_show_new_or_flagged_files()
    {
        var library = TestApp.NewFolder("sort");
        // a.pdf gets 300 distinct lines, so it is the largest file. Its last write time is the
        // newest (−1 day) but its added date is the oldest (−3 days). b and c are added now and b
        // is flagged.
        var a = Pdfs.Write(Path.Combine(library, "a.pdf"), Enumerable.Range(0, 300).Select(_ => "line " + Guid.NewGuid()).ToArray());
        var b = Pdfs.Write(Path.Combine(library, "b.pdf"), "x");
        var c = Pdfs.Write(Path.Combine(library, "c.pdf"), "x");
        File.SetLastWriteTimeUtc(a, DateTime.UtcNow.AddDays(-1));
        File.SetLastWriteTimeUtc(b, DateTime.UtcNow.AddDays(-3));
        File.SetLastWriteTimeUtc(c, DateTime.UtcNow.AddDays(-2));
        new AddedDateStore().SetAddedDate(a, DateTime.UtcNow.AddDays(-3));
        new AddedDateStore().SetAddedDate(b, DateTime.UtcNow);
        new AddedDateStore().SetAddedDate(c, DateTime.UtcNow);
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", b);
        var (window, vm) = await Open(library);
        // One letter per shown file, in the order the view currently has.
        string Order() => string.Concat(vm.Files.Select(f => f.Name[0]));

        Assert.Equal("abc", Order());
        vm.SetSortByNameCommand.Execute(null);
        // The list starts in name order, so the first click on Name flips it to descending ("cba")
        // and shows ↓.
        Assert.Equal(("cba", "↓"), (Order(), vm.SortNameGlyph));
        vm.SetSortBySizeCommand.Execute(null);
        // Switching to Size sorts ascending, so the largest file, a, comes last. The Name glyph
        // resets to ↕.
        Assert.Equal(('a', "↑", "↕"), (Order()[2], vm.SortSizeGlyph, vm.SortNameGlyph));
        vm.SetSortBySizeCommand.Execute(null);
        Assert.Equal(('a', "↓"), (Order()[0], vm.SortSizeGlyph));
        vm.SetSortByDateCommand.Execute(null);
        // Date sorts by last write time, not by added date: b at −3, c at −2 and a at −1 gives
        // "bca" ascending. The second click reverses it to "acb".
        Assert.Equal(("bca", "↑"), (Order(), vm.SortDateGlyph));
        vm.SetSortByDateCommand.Execute(null);
        Assert.Equal(("acb", "↓"), (Order(), vm.SortDateGlyph));

        // The New filter keeps b and c, whose added date is now, and keeps the descending date
        // order, so the result is "cb".
        vm.ShowNewFilesFilter = true;
        Assert.Equal("cb", Order());
        vm.ShowNewFilesFilter = false;
        vm.ShowNeedsReviewFilter = true;
        Assert.Equal("b", Order());
        vm.ShowNeedsReviewFilter = false;
        // Turning both filters off brings back all three files.
        Assert.Equal(3, vm.Files.Count);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Add_category_cancelled_or_with_a_blank_name_changes_nothing()
    {
        var library = TestApp.NewFolder("addnone");
        var (window, vm) = await Open(library);
        // The category names are captured before any command runs, so the test can show that
        // neither attempt adds one.
        var names = vm.CategoryNames.ToList();

        // The first attempt is cancelled outright.
        await Answer(vm.AddCategoryCommand.ExecuteAsync(null), null);
        var adding = vm.AddCategoryCommand.ExecuteAsync(null);
        var dialog = (InputDialogViewModel)(await TestApp.OpenWindow<InputDialog>()).DataContext!;
        // A name of spaces only is refused inside the dialog, which shows enterName and stays open
        // until it is cancelled.
        dialog.InputText = "   ";
        dialog.OkCommand.Execute(null);
        Assert.Equal(T("enterName"), dialog.ErrorMessage);
        dialog.CancelCommand.Execute(null);
        await adding;

        Assert.Equal(names, vm.CategoryNames.ToList());
        // No folder was created in the library.
        Assert.Empty(Directory.GetDirectories(library));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Rename_category_renames_its_folder_and_subcategories_and_migrates_stores_but_refuses_a_system_one()
    {
        var library = TestApp.NewFolder("rename");
        var file = Pdfs.Write(Path.Combine(library, "Alpha", "Sub", "a.pdf"), "x");
        var taken = Pdfs.Write(Path.Combine(library, "Taken", "t.pdf"), "y");
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", file);
        var (window, vm) = await Open(library, ("Sub", "Alpha"));

        // A name another category has is refused before any folder moves.
        await Answer(vm.RenameCategoryCommand.ExecuteAsync("Alpha"), "Taken");
        Assert.Equal(T("categoryExists", "Taken"), vm.StatusMessage);
        Assert.True(File.Exists(file) && Directory.GetFiles(Path.GetDirectoryName(taken)!).Length == 1);

        // A free name moves the Alpha folder with its Sub subfolder to Beta.
        await Answer(vm.RenameCategoryCommand.ExecuteAsync("Alpha"), "Beta");

        var moved = Path.Combine(library, "Beta", "Sub", "a.pdf");
        Assert.Equal(new[] { "Beta", "Taken" }, Directory.GetDirectories(library).Select(Path.GetFileName).Order());
        // The review flag follows the file to its new path and no longer applies to the old one.
        Assert.True(new NeedsReviewStore().NeedsReview(moved));
        Assert.False(new NeedsReviewStore().NeedsReview(file));
        Assert.Equal(T("categoryRenamed", "Beta"), vm.StatusMessage);
        // The custom subcategory is re-registered under the new parent name and appears as Beta's
        // only child in the tree.
        Assert.Equal(new[] { "Sub" }, CustomCategoryManager.Load().GetCustomSubcategories("Beta"));
        Assert.Contains(vm.CategoryTree, n => n.Name == "Beta" && n.Children.Single().Name == "Sub");
        // The file list reloads asynchronously, so this waits for the moved file to appear with
        // its new custom category.
        Assert.True(await TestApp.WaitUntil(() => vm.Files.Any(f => f.Path == moved && f.CustomCategoryName == "Beta")));

        // A built-in category's folder cannot be renamed. The test still answers a dialog, so one
        // opens before the refusal.
        await Answer(vm.RenameCategoryCommand.ExecuteAsync(PDFCategory.Finance.FolderName(Lang)), "Money");
        Assert.Equal(T("cannotRenameSystemCategory"), vm.StatusMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Delete_category_asks_first_then_trashes_its_folder_but_refuses_a_system_one()
    {
        var library = TestApp.NewFolder("delete");
        Pdfs.Write(Path.Combine(library, "Gamma", "g.pdf"), "x");
        var legal = Directory.CreateDirectory(Path.Combine(library, PDFCategory.Legal.FolderName(Lang))).FullName;
        var (window, vm) = await Open(library);

        // Answering No leaves the folder in place. Only Yes trashes it.
        await Confirm(vm.DeleteCategoryCommand.ExecuteAsync("Gamma"), false);
        Assert.True(Directory.Exists(Path.Combine(library, "Gamma")));
        await Confirm(vm.DeleteCategoryCommand.ExecuteAsync("Gamma"), true);

        Assert.False(Directory.Exists(Path.Combine(library, "Gamma")));
        // Deleted folders land in the freedesktop trash under XDG_DATA_HOME, where the trashed
        // Gamma directory still holds g.pdf.
        var trash = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "Trash", "files");
        Assert.Contains(Directory.GetDirectories(trash), d => File.Exists(Path.Combine(d, "g.pdf")));
        Assert.DoesNotContain("Gamma", CustomCategoryManager.Load().CustomCategories);
        Assert.DoesNotContain(vm.CategoryTree, n => n.Name == "Gamma");
        // Gamma's only file leaves the list once the asynchronous reload ends.
        Assert.True(await TestApp.WaitUntil(() => vm.Files.Count == 0));

        // No Confirm here: a system category is refused before any dialog, and its folder stays.
        await vm.DeleteCategoryCommand.ExecuteAsync(Path.GetFileName(legal));
        Assert.Equal(T("cannotDeleteSystemCategory"), vm.StatusMessage);
        Assert.True(Directory.Exists(legal));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Add_subcategory_makes_its_folder_under_a_custom_or_a_built_in_category()
    {
        var library = TestApp.NewFolder("addsub");
        var work = Directory.CreateDirectory(Path.Combine(library, PDFCategory.Work.FolderName(Lang))).FullName;
        Directory.CreateDirectory(Path.Combine(library, "Delta"));
        var (window, vm) = await Open(library);

        // Surrounding spaces are trimmed from the name, so the folder is "Drafts".
        await Answer(vm.AddSubcategoryCommand.ExecuteAsync("Delta"), " Drafts ");
        // A built-in category such as Work also takes a subfolder.
        await Answer(vm.AddSubcategoryCommand.ExecuteAsync(Path.GetFileName(work)), "Archive");

        Assert.True(Directory.Exists(Path.Combine(library, "Delta", "Drafts")));
        Assert.True(Directory.Exists(Path.Combine(work, "Archive")));
        Assert.Equal(T("subcategoryAdded", "Archive"), vm.StatusMessage);
        Assert.Contains(vm.CategoryTree.Single(n => n.Name == "Delta").Children, c => c.Name == "Drafts");
        Assert.Contains(vm.CategoryTree.Single(n => n.Name == Path.GetFileName(work)).Children, c => c.Name == "Archive");
        window.Close();
    }

    [AvaloniaFact]
    public async Task Rename_subcategory_renames_its_folder_and_migrates_stores()
    {
        var library = TestApp.NewFolder("rensub");
        var work = PDFCategory.Work.FolderName(Lang);
        // Archive is not registered as a custom subcategory. It becomes Work's child only because
        // its folder exists when the library is applied.
        var file = Pdfs.Write(Path.Combine(library, work, "Archive", "w.pdf"), "x");
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", file);
        var (window, vm) = await Open(library);

        // The subcategory is identified by name alone. The folder is renamed and the review flag
        // moves with w.pdf.
        await Answer(vm.RenameSubcategoryCommand.ExecuteAsync("Archive"), "Old");

        var moved = Path.Combine(library, work, "Old", "w.pdf");
        Assert.True(File.Exists(moved));
        Assert.True(new NeedsReviewStore().NeedsReview(moved));
        Assert.Equal(T("subcategoryRenamed", "Old"), vm.StatusMessage);
        Assert.Equal("Old", vm.CategoryTree.Single(n => n.Name == work).Children.Single().Name);
        // This waits for the reloaded list to show the file's new path.
        Assert.True(await TestApp.WaitUntil(() => vm.Files.Single().Path == moved));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Delete_subcategory_trashes_its_folder_and_its_files_leave_the_list_but_a_system_one_is_refused()
    {
        var library = TestApp.NewFolder("delsub");
        Pdfs.Write(Path.Combine(library, "Eta", "keep.pdf"), "x");
        Pdfs.Write(Path.Combine(library, "Eta", "Drafts", "d.pdf"), "x");
        var (window, vm) = await Open(library, ("Drafts", "Eta"));

        // Deleting a custom subcategory asks nothing. The Drafts folder is trashed, d.pdf leaves
        // the list and Eta's count drops to its one loose file.
        await vm.DeleteSubcategoryCommand.ExecuteAsync("Drafts");

        Assert.False(Directory.Exists(Path.Combine(library, "Eta", "Drafts")));
        Assert.Equal(T("subcategoryDeleted", "Drafts"), vm.StatusMessage);
        Assert.Empty(vm.CategoryTree.Single(n => n.Name == "Eta").Children);
        Assert.Equal(new[] { "keep.pdf" }, Shown(vm));
        Assert.Equal(1, vm.CategoryTree.Single(n => n.Name == "Eta").Count);

        // A built-in subcategory's name is refused with cannotDeleteSystemSubcategory.
        await vm.DeleteSubcategoryCommand.ExecuteAsync(PDFSubcategory.Report.FolderName(Lang));
        Assert.Equal(T("cannotDeleteSystemSubcategory"), vm.StatusMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Change_icon_rejects_empty_or_non_emoji_input_and_saves_the_emoji()
    {
        var library = TestApp.NewFolder("icon");
        var finance = Directory.CreateDirectory(Path.Combine(library, PDFCategory.Finance.FolderName(Lang))).Name;
        Directory.CreateDirectory(Path.Combine(library, "Epsilon"));
        var (window, vm) = await Open(library);

        var changing = vm.ChangeCategoryIconCommand.ExecuteAsync("Epsilon");
        var dialog = (EmojiDialogViewModel)(await TestApp.OpenWindow<EmojiDialog>()).DataContext!;
        // A blank entry gives enterEmoji, and a plain-letter entry such as "ab" gives
        // invalidEmoji. The dialog stays open through both and closes on the star.
        dialog.SelectedEmoji = " ";
        dialog.OkCommand.Execute(null);
        Assert.Equal(T("enterEmoji"), dialog.ErrorMessage);
        dialog.SelectedEmoji = "ab";
        dialog.OkCommand.Execute(null);
        Assert.Equal(T("invalidEmoji"), dialog.ErrorMessage);
        dialog.SelectedEmoji = "⭐";
        dialog.OkCommand.Execute(null);
        await changing;
        // A built-in category can be given an icon as well.
        changing = vm.ChangeCategoryIconCommand.ExecuteAsync(finance);
        dialog = (EmojiDialogViewModel)(await TestApp.OpenWindow<EmojiDialog>()).DataContext!;
        dialog.SelectedEmoji = "💶";
        dialog.OkCommand.Execute(null);
        await changing;

        Assert.Equal("⭐", vm.CategoryTree.Single(n => n.Name == "Epsilon").Emoji);
        Assert.Equal("💶", vm.CategoryTree.Single(n => n.Name == finance).Emoji);
        // Icons are saved to custom_categories.json under XDG_CONFIG_HOME. The built-in's icon is
        // keyed "Finance", while its tree node is found by its folder name in the current
        // language.
        var json = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")!, "PDFSort", "custom_categories.json"));
        var icons = System.Text.Json.JsonDocument.Parse(json).RootElement.GetProperty("CategoryIcons");
        Assert.Equal(("⭐", "💶"), (icons.GetProperty("Epsilon").GetString(), icons.GetProperty("Finance").GetString()));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Categories_follow_folders_added_or_removed_on_disk()
    {
        var library = TestApp.NewFolder("sync");
        var travel = PDFCategory.Travel.FolderName(Lang);
        var tickets = PDFSubcategory.Ticket.FolderName(Lang);
        var legal = PDFCategory.Legal.FolderName(Lang);
        Directory.CreateDirectory(Path.Combine(library, legal));
        var (window, vm) = await Open(library);
        Assert.DoesNotContain(vm.CategoryTree, n => n.Name == travel);
        // The tree row's expander is the Button bound to the Legal node with no Tag, which tells
        // it apart from other buttons on the same node. The layout is updated first, so the visual
        // tree is current.
        Avalonia.Controls.Button LegalExpander()
        {
            window.UpdateLayout();
            return window.GetVisualDescendants().OfType<Avalonia.Controls.Button>()
                .Single(b => b.DataContext is CategoryNode { Name: var n } && n == legal && b.Tag is null);
        }
        var expander = LegalExpander();
        // Legal has no subfolder yet, so its expander is hidden.
        Assert.False(expander.IsVisible);

        Directory.CreateDirectory(Path.Combine(library, "Zeta"));
        Directory.CreateDirectory(Path.Combine(library, travel, tickets));
        Directory.CreateDirectory(Path.Combine(library, legal, PDFSubcategory.Contract.FolderName(Lang)));
        // Window activation rescans the library. The tree changes asynchronously, so the test
        // waits for Zeta.
        vm.OnWindowActivated();
        Assert.True(await TestApp.WaitUntil(() => vm.CategoryTree.Any(n => n.Name == "Zeta")));
        Assert.Contains(vm.CategoryTree, n => n.Name == travel && n.Children.Any(c => c.Name == tickets));
        // The same button instance is reused and now shown, so the Legal row was updated in place
        // rather than rebuilt.
        Assert.Same(expander, LegalExpander()); // the leaf's row now shows its expander
        Assert.True(expander.IsVisible);
        Assert.Contains("Zeta", vm.CategoryNames);

        Directory.Delete(Path.Combine(library, "Zeta"));
        // Travel and its Tickets subfolder are removed together. The next activation drops both
        // from the tree and the name list.
        Directory.Delete(Path.Combine(library, travel), true);
        vm.OnWindowActivated();
        Assert.True(await TestApp.WaitUntil(() => vm.CategoryTree.All(n => n.Name != "Zeta")));
        Assert.DoesNotContain(vm.CategoryTree, n => n.Name == travel);
        Assert.DoesNotContain("Zeta", vm.CategoryNames);
        window.Close();
    }
}
