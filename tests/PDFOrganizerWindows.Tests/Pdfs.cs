// Makes small real PDFs for the tests (PdfPig's builder): with a text layer, or a scan (image only).
using SkiaSharp;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace PDFOrganizerWindows.Tests;

public static class Pdfs
{
    public static string Write(string path, params string[] lines)
    {
        var builder = new PdfDocumentBuilder();
        var page = builder.AddPage(595, 842);
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        double y = 800;
        foreach (var line in lines)
        {
            page.AddText(line, 11, new PdfPoint(40, y), font);
            y -= 16;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, builder.Build());
        return path;
    }

    /// <summary>A page that is only a PNG of the word (drawn with Skia), as a scanner makes it.</summary>
    public static string WriteScan(string path, string word)
    {
        using var bitmap = new SKBitmap(1240, 1754);
        using (var canvas = new SKCanvas(bitmap))
        using (var font = new SKFont(SKTypeface.Default, 110))
        using (var paint = new SKPaint { Color = SKColors.Black })
        {
            canvas.Clear(SKColors.White);
            canvas.DrawText(word, 100, 300, font, paint);
        }
        using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        var builder = new PdfDocumentBuilder();
        builder.AddPage(595, 842).AddPng(png.ToArray(), new PdfRectangle(0, 0, 595, 842));
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, builder.Build());
        return path;
    }
}
