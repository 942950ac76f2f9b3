using Avalonia.Headless.XUnit;
using PDFOrganizerWindows.Dialogs;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class LibraryTests
{
    private static readonly string[] InvoiceText =
    {
        "INVOICE No. 2024-117", "Payment due within 30 days by bank transfer.", "Invoice total 1,250.00 EUR incl. tax.",
    };

    [AvaloniaFact]
    public async Task Mark_as_reviewed_stays_cleared_after_the_activation_reload()
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        var library = TestApp.NewFolder("lib");
        var path = Pdfs.Write(Path.Combine(library, "scan.pdf"), "unreadable");
        new NeedsReviewStore().SetNeedsReview(true, "LowConfidence", path);
        await vm.ApplyLibraryFolderAsync(library);
        var file = Assert.Single(vm.Files, f => f.Path == path);
        Assert.True(file.NeedsReview);

        vm.MarkAsReviewedCommand.Execute(file);
        var marked = vm.Files.Single(f => f.Path == path);
        Assert.False(marked.NeedsReview);
        vm.OnWindowActivated();

        Assert.True(await TestApp.WaitUntil(() => !ReferenceEquals(vm.Files.Single(f => f.Path == path), marked)));
        Assert.False(vm.Files.Single(f => f.Path == path).NeedsReview);
        window.Close();
    }
}
