// OCR, page rendering and content search on this machine: Debian's Tesseract, PdfPig's Skia renderer.
using Avalonia.Headless.XUnit;
using PDFOrganizerWindows.Services;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class OcrTests
{
    /// <summary>
    /// A plain Fact, since no window is involved.
    /// </summary>
    [Fact]
    public void Scanned_pdf_text_is_read_by_ocr()
    {
        var scan = Pdfs.WriteScan(Path.Combine(TestApp.NewFolder("ocr"), "scan.pdf"), "MARMALADE");
        var renders = Path.Combine(Path.GetTempPath(), "pdf_render");
        // Lists the render subfolders under the temp pdf_render folder; a missing folder counts as
        // none.
        string[] Renders() => Directory.Exists(renders) ? Directory.GetDirectories(renders) : Array.Empty<string>();
        var before = Renders();

        // The scan page carries only an image, so the word can come back only through OCR.
        var text = new PdfTextExtractorService().ExtractSearchableText(scan);

        Assert.Contains("MARMALADE", text, StringComparison.OrdinalIgnoreCase);
        // Except ignores folders left from earlier runs, so only a folder this extraction left
        // behind fails the check.
        Assert.Empty(Renders().Except(before)); // the rendered pages' temp folder is gone
    }

    [Fact]
    public void Text_pdf_page_count_is_recorded_and_page_one_renders_to_png()
    {
        var pdf = Pdfs.Write(Path.Combine(TestApp.NewFolder("pages"), "text.pdf"), "Invoice 42");
        var store = new PageCountStore();

        new PdfTextExtractorService(store).ExtractZones(pdf);
        var pngs = new PdfRendererService().RenderPagesToPng(pdf, new[] { 1 });

        // ExtractZones records the count in the store; Pdfs.Write always makes one page.
        Assert.Equal(1, store.GetPageCount(pdf));
        var png = Assert.Single(pngs);
        // The first four bytes must be the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png)[..4]);
    }

    [AvaloniaFact]
    public async Task Search_finds_a_word_that_only_the_scan_image_holds()
    {
        var library = TestApp.NewFolder("library");
        Pdfs.Write(Path.Combine(library, "letter.pdf"), "Dear reader, this letter has a text layer.");
        // A category folder, as a sorted library has.
        Pdfs.WriteScan(Path.Combine(library, "Finance", "scan.pdf"), "LIGHTHOUSE");
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;

        await vm.ApplyLibraryFolderAsync(library);
        vm.SearchQuery = "lighthouse";
        vm.StartContentIndex();
        // Polls up to 600 times at 100 ms (about 60 s) for background content indexing to cut the
        // cards down to the scan.
        for (int i = 0; i < 600 && vm.FileCards.Count != 1; i++)
            await Task.Delay(100);

        Assert.Equal("scan.pdf", Assert.Single(vm.FileCards).Name);
        window.Close();
    }
}
