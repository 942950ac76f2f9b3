/*
 * Checks that the App's own start shows a main window bound to its view model and category tree.
 * It also checks that the weighted local classifier files invoice wording under Finance and
 * contract wording under Legal. Finally, it checks that the file scanner collects PDFs from nested
 * folders while passing over other files.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void App_start_shows_main_window_with_its_view_model_and_tree()
    {
        var window = TestApp.StartMainWindow();

        Assert.True(window.IsVisible);
        var vm = Assert.IsType<MainWindowViewModel>(window.DataContext);
        var tree = window.FindControl<ItemsControl>("CategoryTreeControl")!;
        // Same checks that the tree control is bound to the very collection the view model
        // exposes, not to a copy.
        Assert.Same(vm.CategoryTree, tree.ItemsSource);
        window.Close();
    }

    /// <summary>
    /// Pure classification with no window, so a plain Fact suffices.
    /// </summary>
    [Fact]
    public void Local_classifier_sorts_invoice_into_finance_and_contract_into_legal()
    {
        var invoice = ClassificationHelpers.ClassifyWeighted(
            "Invoice No. 2024-117. Payment due within 30 days. Bank transfer to account, tax 19%, total amount 1,250.00 EUR.", 20_000);
        var contract = ClassificationHelpers.ClassifyWeighted(
            "Employment contract between the parties. The agreement is governed by law; signed by both parties before a notary.", 20_000);

        Assert.Equal(PDFCategory.Finance, invoice.Category);
        Assert.Equal(PDFCategory.Legal, contract.Category);
    }

    [Fact]
    public async Task Scanner_finds_nested_pdfs_and_skips_other_files()
    {
        var root = TestApp.NewFolder("scan");
        Pdfs.Write(Path.Combine(root, "a.pdf"), "first");
        // b.pdf sits two folders deep, so the scan must recurse.
        Pdfs.Write(Path.Combine(root, "x", "y", "b.pdf"), "second");
        File.WriteAllText(Path.Combine(root, "x", "notes.txt"), "not a pdf");

        var found = await new FileScannerService().ScanAsync(root);

        // Names are sorted before comparing because the scanner's order is not part of the check;
        // notes.txt must be absent.
        Assert.Equal(new[] { "a.pdf", "b.pdf" }, found.Select(f => f.Name).OrderBy(n => n));
    }
}
