// Start, close, library, scans, book check, watching, settings, language, theme, help, about and
// the plugin view models, through the window and view model the App builds.
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class LibraryScanAndSettingsTests
{
    /// <summary>
    /// Invoice wording that the local classifier is expected to file under Finance.
    /// </summary>
    private const string Invoice = "Invoice No. 2024-117: payment due within 30 days, total 1,250.00 EUR incl. tax.";
    /// <summary>
    /// Contract wording that the local classifier is expected to file under Legal.
    /// </summary>
    private const string Contract = "Employment contract between the parties. The agreement is governed by law; signed before a notary.";

    /// <summary>
    /// Looks up a localized text in the current language, so assertions keep passing whatever
    /// language an earlier test left set.
    /// </summary>
    private static string T(string key, params object[] args) => LocalizationManager.Instance.T(key, args);

    /// <summary>The text repeated past the classifier's 5 KB small-file rule.</summary>
    private static string[] Padded(string text) => Enumerable.Range(0, 300).Select(i => text + " " + Guid.NewGuid()).ToArray();

    /// <summary>The App's window and view model, classifying locally whatever an earlier test saved.</summary>
    private static (MainWindow, MainWindowViewModel) Start()
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        // Set after the window is built, so any provider stored by an earlier test is overridden
        // for this window.
        vm.ActiveAIProviderEnum = AIProvider.None;
        return (window, vm);
    }

    private static async Task<SettingsViewModel> OpenSettings(MainWindowViewModel vm)
    {
        // The command opens the settings window, and the helper waits for it to appear before
        // taking its view model.
        vm.OpenSettingsCommand.Execute(null);
        return (SettingsViewModel)(await TestApp.OpenWindow<SettingsWindow>()).DataContext!;
    }

    private static string Book(string path, int pages)
    {
        // Builds a real multi-page PDF so that page counting has pages to count; each page is A4
        // in points (595 by 842) and has one line of text.
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        for (var i = 1; i <= pages; i++)
            builder.AddPage(595, 842).AddText("Chapter " + i, 11, new PdfPoint(40, 800), font);
        // The path can sit inside a category folder that does not exist yet.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, builder.Build());
        return path;
    }

    [AvaloniaFact]
    public async Task Start_reloads_the_saved_library_in_the_saved_theme_and_language()
    {
        var library = TestApp.NewFolder("saved");
        var path = Pdfs.Write(Path.Combine(library, "a.pdf"), "a");
        // Holds the current theme and language so they can be restored when the test ends.
        var before = new SettingsStore();
        // The object itself is not used again; the test relies on the property setters writing the
        // values to the settings file.
        _ = new SettingsStore { LibraryPath = library, Theme = ThemeMode.Light, Language = AppLanguage.German };

        var window = TestApp.StartMainWindow(keepSavedLibrary: true);
        var vm = (MainWindowViewModel)window.DataContext!;

        // The saved library loads asynchronously after the window starts, so the test polls for
        // it.
        Assert.True(await TestApp.WaitUntil(() => vm.Files.Any(f => f.Path == path)));
        Assert.Equal(library, vm.LibraryPath);
        Assert.Equal((AppLanguage.German, ThemeVariant.Light), (LocalizationManager.Instance.CurrentLanguage, Application.Current!.RequestedThemeVariant));
        // The palette class on ThemeRoot is applied after the theme variant changes, so it is
        // polled.
        Assert.True(await TestApp.WaitUntil(() => window.FindControl<Panel>("ThemeRoot")!.Classes.Contains("light")));
        window.Close();
        // Puts back the stored theme and language and the live language, so later tests start as
        // before.
        _ = new SettingsStore { Theme = before.Theme, Language = before.Language };
        LocalizationManager.Instance.CurrentLanguage = before.Language;
    }

    [AvaloniaFact]
    public async Task Closing_the_window_writes_the_page_counts_and_stops_watching()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        await vm.ApplyLibraryFolderAsync(library);
        var counted = Path.Combine(library, "counted.pdf");
        // Creates a page count entry for a path that has no file, so only the closing write can
        // put it into page_counts.json.
        new PageCountStore().SetPageCount(counted, 42);

        // Busy, so an activation reload left over from the start cannot bring a file in either.
        vm.ScanState = ScanState.Scanning;
        // Closing has to write the page counts and stop the folder watcher before the next file
        // appears.
        window.Close();
        var late = Pdfs.Write(Path.Combine(library, "late.pdf"), "late");
        // Gives a watcher that was still running time to report the late file.
        await Task.Delay(1000);

        var json = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFSort", "page_counts.json"));
        // The JSON maps file paths to page counts, and the entry made before closing must be
        // there.
        Assert.Equal(42, JsonSerializer.Deserialize<Dictionary<string, int>>(json)![counted]);
        Assert.DoesNotContain(vm.Files, f => f.Path == late);
    }

    [AvaloniaFact]
    public async Task Activating_the_window_picks_up_a_category_folder_made_outside()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        await vm.ApplyLibraryFolderAsync(library);
        // A folder without PDFs, which the watcher (*.pdf) does not report.
        Directory.CreateDirectory(Path.Combine(library, "Receipts"));

        // Activation rescans the folder, which finds a new directory that the *.pdf watcher never
        // reported.
        vm.OnWindowActivated();

        Assert.True(await TestApp.WaitUntil(() => vm.CategoryTree.Any(n => n.Name == "Receipts")));
        window.Close();
    }

    [AvaloniaFact]
    public async Task A_library_changed_in_settings_is_loaded_and_kept_for_the_next_start()
    {
        var (window, vm) = Start();
        await vm.ApplyLibraryFolderAsync(TestApp.NewFolder("old"));
        var library = TestApp.NewFolder("new");
        var path = Pdfs.Write(Path.Combine(library, "a.pdf"), "a");

        var settings = await OpenSettings(vm);
        settings.LibraryPath = library;
        // Saving must load the new library, store it and close the settings window; the three
        // assertions below check each of these.
        settings.SaveCommand.Execute(null);

        Assert.True(await TestApp.WaitUntil(() => vm.LibraryPath == library && vm.Files.Any(f => f.Path == path)));
        // A fresh store reads the settings file, which shows that the path was persisted and not
        // only held in memory.
        Assert.Equal(library, new SettingsStore().LibraryPath);
        Assert.Empty(window.OwnedWindows.OfType<SettingsWindow>());
        window.Close();
    }

    [AvaloniaFact]
    public async Task Scan_without_destination_classifies_files_where_they_are_and_a_blank_root_is_refused()
    {
        var (window, vm) = Start();
        var root = TestApp.NewFolder("inbox");
        var invoice = Pdfs.Write(Path.Combine(root, "march.pdf"), Padded(Invoice));
        var tiny = Pdfs.Write(Path.Combine(root, "sub", "tiny.pdf"), "x");
        (vm.ScanRoot, vm.DestinationPath) = (root, "");

        await vm.ScanLibraryCommand.ExecuteAsync(null);

        Assert.Equal(PDFCategory.Finance, vm.Files.Single(f => f.Path == invoice).Category);
        // The one-character file in a subfolder is still listed, but it is flagged for review
        // instead of being classified.
        Assert.Contains(vm.Files, f => f.Path == tiny);
        Assert.True(new NeedsReviewStore().NeedsReview(tiny));
        // Both PDFs, the one in the root and the one in "sub", are counted as scanned.
        Assert.Equal(T("scanComplete", 2), vm.StatusMessage);

        // A root of only whitespace counts as blank, so the scan is refused with a prompt to
        // choose a root.
        vm.ScanRoot = " ";
        await vm.ScanLibraryCommand.ExecuteAsync(null);
        Assert.Equal(T("selectScanRootFirst"), vm.StatusMessage);
        window.Close();
    }

    /// <summary>Smart Scan asks once per drive; this answers every drive with one small folder.</summary>
    private sealed class OneFolderScanner(string folder) : IFileScannerService
    {
        /// <summary>
        /// Ignores rootPath and onProgress and scans only the given folder, so each drive gives the
        /// same small result.
        /// </summary>
        public Task<IReadOnlyList<PDFFileModel>> ScanAsync(string rootPath, Action<string, IReadOnlyList<PDFFileModel>>? onProgress = null) =>
            new FileScannerService().ScanAsync(folder);
    }

    [AvaloniaFact]
    public async Task Smart_scan_copies_one_of_each_duplicate_sorts_the_copies_and_makes_them_the_library()
    {
        var window = TestApp.StartMainWindow();
        var drive = TestApp.NewFolder("drive");
        var bill = Pdfs.Write(Path.Combine(drive, "bill.pdf"), Padded(Invoice));
        File.Copy(bill, Path.Combine(drive, "bill copy.pdf"));
        // Joined as App joins them, with the drive walk kept to that folder.
        var hash = new HashService();
        // Built by hand so that Smart Scan uses OneFolderScanner; this view model is separate from
        // the one the window holds.
        var vm = new MainWindowViewModel(new PdfLibraryService(), new AiProviderService(), new AiClassifierService(), new FileScannerService(),
            new FileOrganizerService(hash), new SmartOrganizeService(new OneFolderScanner(drive), new AiClassifierService(), hash), hash, new SettingsStore())
        { ActiveAIProviderEnum = AIProvider.None };
        await vm.ApplyLibraryFolderAsync(TestApp.NewFolder("old"));
        // A random name keeps each run's folder under Documents apart from the folders of other
        // runs.
        var name = "smart-" + Guid.NewGuid().ToString("N")[..6];

        // The command waits on the name dialog, so it is started without awaiting, then answered,
        // and only then awaited.
        var scanning = vm.SmartScanCommand.ExecuteAsync(null);
        var dialog = (InputDialogViewModel)(await TestApp.OpenWindow<InputDialog>()).DataContext!;
        dialog.InputText = name;
        dialog.OkCommand.Execute(null);
        await scanning;

        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name);
        // The bill and its byte-identical copy give one file in the new library.
        var copy = Assert.Single(vm.Files);
        Assert.StartsWith(Path.Combine(folder, PDFCategory.Finance.FolderName(LocalizationManager.Instance.CurrentLanguage)), copy.Path);
        Assert.Equal(T("smartScanDone", 2, 1, folder), vm.StatusMessage);
        // Smart Scan copies, so the source file stays on the drive.
        Assert.True(File.Exists(bill));
        // After the activation reload a new instance with the same path shows that the copy is
        // read from disk in the new library.
        vm.OnWindowActivated();
        Assert.True(await TestApp.WaitUntil(() => !ReferenceEquals(vm.Files.SingleOrDefault(), copy)));
        Assert.Equal(copy.Path, Assert.Single(vm.Files).Path);
        Assert.Equal(folder, new SettingsStore().LibraryPath);
        // This view model was not built by the App, so the test disposes it itself.
        vm.Dispose();
        window.Close();
    }

    [AvaloniaFact]
    public async Task Smart_scan_with_a_blank_name_or_cancelled_does_nothing_and_the_drive_choices_are_one_of_three()
    {
        var (window, vm) = Start();
        var status = vm.StatusMessage;

        var running = vm.SmartScanCommand.ExecuteAsync(null);
        var dialog = (InputDialogViewModel)(await TestApp.OpenWindow<InputDialog>()).DataContext!;
        dialog.InputText = "  ";
        dialog.OkCommand.Execute(null);
        // A whitespace name is refused with an error, and the dialog stays open, so the command
        // has not finished.
        Assert.Equal((true, T("enterName")), (dialog.HasError, dialog.ErrorMessage));
        Assert.False(running.IsCompleted);
        dialog.CancelCommand.Execute(null);
        await running;
        // Cancelling ends the command without a scan and leaves the status text as it was.
        Assert.Equal((ScanState.Idle, status), (vm.ScanState, vm.StatusMessage));

        // The three drive choices exclude one another, so setting one clears the other two.
        vm.IsScanFixedSelected = true;
        Assert.Equal((false, true, false), (vm.IsScanAllSelected, vm.IsScanFixedSelected, vm.IsScanRemovableSelected));
        vm.IsScanRemovableSelected = true;
        Assert.Equal((false, false, true), (vm.IsScanAllSelected, vm.IsScanFixedSelected, vm.IsScanRemovableSelected));
        vm.IsScanAllSelected = true;
        Assert.Equal((true, false, false), (vm.IsScanAllSelected, vm.IsScanFixedSelected, vm.IsScanRemovableSelected));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Classify_all_sorts_the_library_by_content()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        // The name scan0001 says nothing about the content, so a Legal category can only come from
        // reading the text.
        Pdfs.Write(Path.Combine(library, "scan0001.pdf"), Padded(Contract));
        await vm.ApplyLibraryFolderAsync(library);
        // Before the command runs, the file must not be Legal yet, or the test would prove
        // nothing.
        Assert.NotEqual(PDFCategory.Legal, Assert.Single(vm.Files).Category);

        await vm.ClassifyAllCommand.ExecuteAsync(null);

        Assert.Equal(PDFCategory.Legal, Assert.Single(vm.Files).Category);
        Assert.Equal(T("classificationComplete", 1), vm.StatusMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Analysing_one_file_reclassifies_only_that_file()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        var first = Pdfs.Write(Path.Combine(library, "doc1.pdf"), Padded(Invoice));
        var second = Pdfs.Write(Path.Combine(library, "doc2.pdf"), Padded(Contract));
        await vm.ApplyLibraryFolderAsync(library);
        var untouched = vm.Files.Single(f => f.Path == second);

        // The command on one file card starts the analysis without being awaited, so the result is
        // polled.
        vm.FileCards.Single(c => c.Path == first).AnalyzeCommand.Execute(null); // the card's context menu

        Assert.True(await TestApp.WaitUntil(() => vm.Files.Single(f => f.Path == first).Category == PDFCategory.Finance));
        var after = vm.Files.Single(f => f.Path == second);
        // Category and confidence of the other file must stay as they were before the analysis.
        Assert.Equal((untouched.Category, untouched.Confidence), (after.Category, after.Confidence));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Book_check_moves_files_over_30_pages_to_tech_and_the_reload_keeps_them_there()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        var finance = PDFCategory.Finance.FolderName(LocalizationManager.Instance.CurrentLanguage);
        // 31 pages is just over the 30-page limit, and the 30-page report below is exactly at it,
        // so only the ledger moves.
        var book = Book(Path.Combine(library, finance, "ledger.pdf"), 31);
        var report = Book(Path.Combine(library, finance, "report.pdf"), 30);
        await vm.ApplyLibraryFolderAsync(library);

        // A check already running (started by the App) makes the command return at once.
        Assert.True(await TestApp.WaitUntil(() =>
        {
            // The command is run again on each poll, because it returns at once while the App's
            // own check is still running.
            vm.BookCheckCommand.Execute(null);
            return vm.Files.Single(f => f.Path == book).Category == PDFCategory.Tech;
        }));
        // A stored count of 30 for the report shows that the check reached it, so the Finance
        // assertion after it means something.
        Assert.True(await TestApp.WaitUntil(() => new PageCountStore().GetPageCount(report) == 30));
        Assert.Equal(PDFCategory.Finance, vm.Files.Single(f => f.Path == report).Category);

        var checkedBook = vm.Files.Single(f => f.Path == book);
        vm.OnWindowActivated();
        // The file model must be replaced by a reload, and the category after it must still be
        // Tech.
        Assert.True(await TestApp.WaitUntil(() => !ReferenceEquals(vm.Files.Single(f => f.Path == book), checkedBook)));
        Assert.Equal(PDFCategory.Tech, vm.Files.Single(f => f.Path == book).Category);
        window.Close();
    }

    [AvaloniaFact]
    public async Task A_pdf_copied_into_the_library_from_outside_appears_and_is_found_by_its_content()
    {
        var (window, vm) = Start();
        var library = TestApp.NewFolder("lib");
        await vm.ApplyLibraryFolderAsync(library);
        var outside = Pdfs.Write(Path.Combine(TestApp.NewFolder("elsewhere"), "letter.pdf"), "Greetings from Zanzibar");
        vm.SearchQuery = "zanzibar";

        // The copy lands in the watched library folder while the window is running, and the
        // watcher must add it.
        File.Copy(outside, Path.Combine(library, "letter.pdf"));

        Assert.True(await TestApp.WaitUntil(() => vm.Files.Any(f => f.Path == Path.Combine(library, "letter.pdf"))));
        window.Close();
    }

    [AvaloniaFact]
    public async Task The_periodic_check_reloads_only_a_changed_library()
    {
        var library = TestApp.NewFolder("lib");
        Pdfs.Write(Path.Combine(library, "a.pdf"), "a");
        var service = new PdfLibraryService();
        await service.SetLibraryPathAsync(library);
        var loaded = service.Files[0];

        // False means nothing was reloaded.
        Assert.False(service.RefreshFilesIfChanged());
        // Runs any queued UI work, so a reload that was only scheduled would have replaced the
        // loaded model before the Same check.
        Dispatcher.UIThread.RunJobs();
        Assert.Same(loaded, service.Files[0]);

        Pdfs.Write(Path.Combine(library, "b.pdf"), "b");
        // Adding b.pdf changes the folder, so the check reports true and loads the new list
        // asynchronously.
        Assert.True(service.RefreshFilesIfChanged()); // the window refreshes its views on true
        Assert.True(await TestApp.WaitUntil(() => service.Files.Count == 2));
    }

    [AvaloniaFact]
    public async Task Settings_refuse_a_keyless_provider_in_the_window_discard_on_close_and_store_on_save()
    {
        var (window, vm) = Start();
        var settings = await OpenSettings(vm);
        // The provider buttons are the ToggleButtons with the "segment" class, in on-screen order;
        // index 2 is the Gemini button.
        var toggles = window.OwnedWindows.OfType<SettingsWindow>().Single().GetVisualDescendants().OfType<ToggleButton>().Where(t => t.Classes.Contains("segment")).ToList();
        settings.GeminiKey = "";
        // What a click on the Gemini button does (ToggleButton.Toggle).
        toggles[2].SetCurrentValue(ToggleButton.IsCheckedProperty, true);
        Dispatcher.UIThread.RunJobs();
        // Without a key the Gemini toggle falls back, and only the first button stays checked.
        Assert.Equal(new bool?[] { true, false, false, false }, toggles.Select(t => t.IsChecked));
        Assert.Equal(T("enterKeyFirst"), settings.GeminiValidationStatus);

        var theme = vm.ThemeMode;
        // Picks a theme index in the dialog, then closes without saving; neither the view model
        // nor the stored settings may change.
        settings.ThemeIndex = theme == ThemeMode.Light ? 0 : 1;
        settings.CloseCommand.Execute(null);
        Assert.Equal((theme, theme), (vm.ThemeMode, new SettingsStore().Theme));

        settings = await OpenSettings(vm);
        (settings.OpenAiKey, settings.IsOpenAIProvider) = ("sk-test", true);
        // Saving stores the OpenAI provider and key and also passes the provider to the main view
        // model.
        settings.SaveCommand.Execute(null);
        var saved = new SettingsStore();
        Assert.Equal((AIProvider.OpenAI, "sk-test"), (saved.ActiveProvider, saved.OpenAiKey));
        Assert.Equal(AIProvider.OpenAI, vm.ActiveAIProviderEnum);
        (vm.ActiveAIProviderEnum, vm.OpenAIKey) = (AIProvider.None, "");
        window.Close();
    }

    [AvaloniaFact]
    public async Task Saving_another_language_renames_the_category_folders_and_changes_the_texts()
    {
        var (window, vm) = Start();
        var old = LocalizationManager.Instance.CurrentLanguage;
        // The next language always differs from the current one, so the folder names change.
        var next = old == AppLanguage.German ? AppLanguage.Spanish : AppLanguage.German;
        var library = TestApp.NewFolder("lib");
        // The file sits in category and subcategory folders named in the current language.
        Pdfs.Write(Path.Combine(library, PDFCategory.Finance.FolderName(old), PDFSubcategory.Invoice.FolderName(old), "bill.pdf"), "bill");
        await vm.ApplyLibraryFolderAsync(library);

        var settings = await OpenSettings(vm);
        settings.LanguageIndex = settings.Languages.ToList().IndexOf(next);
        settings.SaveCommand.Execute(null);

        // Saving the new language renames both folder levels, and the file is found under the new
        // names.
        Assert.True(File.Exists(Path.Combine(library, PDFCategory.Finance.FolderName(next), PDFSubcategory.Invoice.FolderName(next), "bill.pdf")));
        Assert.Equal(T("renamedFolders"), vm.ToastMessage);
        // The texts of the window refresh after the save, so the scan button is polled for its new
        // label.
        Assert.True(await TestApp.WaitUntil(() => window.GetVisualDescendants().OfType<Button>().Any(b => Equals(b.Content, T("scan")))));
        Assert.Equal(PDFCategory.Finance.FolderName(next), vm.AiCategoryStats.Single(s => s.Category == PDFCategory.Finance).Name);
        window.Close();
        // Puts the stored and live language back for later tests.
        _ = new SettingsStore { Language = old };
        LocalizationManager.Instance.CurrentLanguage = old;
    }

    [AvaloniaFact]
    public async Task Theme_toggle_switches_the_palette_and_is_saved()
    {
        var (window, vm) = Start();
        // Starting from Dark makes the first toggle go to Light, and the second one back to Dark.
        vm.ThemeMode = ThemeMode.Dark;

        vm.ToggleThemeCommand.Execute(null);

        // The toggle writes the theme to the settings file at once, without a save step.
        Assert.Equal((ThemeMode.Light, ThemeMode.Light), (vm.ThemeMode, new SettingsStore().Theme));
        Assert.Equal(ThemeVariant.Light, Application.Current!.RequestedThemeVariant);
        Assert.True(await TestApp.WaitUntil(() => window.FindControl<Panel>("ThemeRoot")!.Classes.Contains("light")));
        vm.ToggleThemeCommand.Execute(null);
        Assert.Equal(ThemeMode.Dark, new SettingsStore().Theme);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Help_and_about_open_over_the_main_window()
    {
        var (window, vm) = Start();

        vm.ShowHelpCommand.Execute(null);
        var help = await TestApp.OpenWindow<HelpWindow>();
        vm.ShowAboutCommand.Execute(null);
        var about = await TestApp.OpenWindow<AboutWindow>();

        // Both windows are open at the same time over the main window.
        Assert.True(help.IsVisible && about.IsVisible);
        about.Close();
        help.Close();
        window.Close();
    }

    [Fact]
    public void Plugin_view_models_show_what_differs_and_what_can_be_saved()
    {
        // Ours and theirs titles differ only in case and surrounding spaces, and only our side has
        // missing categories and an exported PDF.
        var vm = new PluginExportValidationViewModel(new PluginExportValidationResult
        {
            OurNewTitle = " Tax 2024 ", TheirNewTitle = "tax 2024", OurCategoriesMissingFromPlugin = new[] { "Tax", "Bills" },
            TheirCategoriesMatch = true, OurPdfExportedSuccessfully = true, OurGeneratedPdfName = "ours.pdf",
            OurGeneratedPdfBytes = new byte[] { 1 }, CopyPayloadSource = CopyPayloadSource.Fallback,
        });
        // A difference of only case and spaces does not count as a substantial title difference.
        Assert.False(vm.TitlesDifferSubstantially);
        // Missing categories are joined with ", ", an empty list shows as "", and the exported PDF
        // is shown by its name.
        Assert.Equal(("Tax, Bills", "", "attached as 'ours.pdf'"), (vm.OurCategoriesDisplay, vm.TheirCategoriesDisplay, vm.ReferencePdfDisplay));
        // A Fallback payload can be saved, and without a replay JSON a placeholder text is shown.
        Assert.Equal((true, "(no replay JSON available)"), (vm.CanSaveCopyPayload, vm.ReplayJson));

        var changed = new List<string?>();
        vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        // The new result has a Plugin payload and two errors but no exported PDF.
        vm.Update(new PluginExportValidationResult { CopyPayloadSource = CopyPayloadSource.Plugin, Errors = new[] { "a", "b" } });
        // Update raises one PropertyChanged with an empty name, which tells bindings that every
        // property may have changed.
        Assert.Equal(new[] { "" }, changed);
        // A Plugin payload cannot be saved, errors are joined with newlines, and with no exported
        // PDF the reference text is empty.
        Assert.Equal((false, "a\nb", ""), (vm.CanSaveCopyPayload, vm.ErrorsDisplay, vm.ReferencePdfDisplay));
        // Built with only a message and a null second argument, the picker has no configurations.
        Assert.False(new PluginPickerDialogViewModel("no plugins", null!).HasConfigurations);
    }
}
