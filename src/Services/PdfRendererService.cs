/*
 * Renders selected PDF pages to PNG files in a fresh temporary folder and returns their paths.
 * PdfPig with its Skia renderer is tried first. Only when it produces no usable file at all does
 * the code fall back to a Ghostscript executable found on PATH. Page numbers are deduplicated and
 * sorted once, then passed unchanged to both renderers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Rendering.Skia;

namespace PDFOrganizerWindows.Services
{
    /// <summary>
    /// Рендерит указанные страницы PDF в отдельные PNG-файлы
    /// для live-превью в карточках.
    /// </summary>
    public class PdfRendererService
    {
        private const float PreviewScale = 2.0f;
        private const int PreviewPngQuality = 92;

        private const int GhostscriptDpi = 150;

        public PdfRendererService()
        {
        }

        public List<string> RenderPagesToPng(string pdfPath, IEnumerable<int> pageNumbers)
        {
            if (!File.Exists(pdfPath))
                return new List<string>();

            // Example: [3, 1, 3, 2] becomes [1, 2, 3].
            var pages = pageNumbers.Distinct().OrderBy(i => i).ToArray();
            if (pages.Length == 0)
                return new List<string>();

            // A new GUID folder per call keeps concurrent renders of the same file from
            // overwriting each other's page files.
            var tmpDir = Path.Combine(Path.GetTempPath(), "pdf_render", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmpDir);

            var pngs = RenderPagesWithPdfPig(pdfPath, pages, tmpDir);

            // Partial PdfPig output counts as success, so the pages it rendered are returned
            // without trying Ghostscript for the rest.
            if (pngs.Count == 0)
                pngs = RenderPagesWithGhostscript(pdfPath, pages, tmpDir);

            // A folder with no page in it is removed here; the caller removes one it gets pages
            // from once it has read them.
            if (pngs.Count == 0)
                try { Directory.Delete(tmpDir, recursive: true); } catch { }
            return pngs;
        }

        private static List<string> RenderPagesWithPdfPig(string pdfPath, int[] pages, string tmpDir)
        {
            var outPngs = new List<string>();
            try
            {
                using var doc = PdfDocument.Open(pdfPath, SkiaRenderingParsingOptions.Instance);
                doc.AddSkiaPageFactory();

                foreach (var pageNumber in pages)
                {
                    var outPath = Path.Combine(tmpDir, $"page-{pageNumber}.png");
                    using (var stream = doc.GetPageAsPng(pageNumber, PreviewScale, PreviewPngQuality))
                    using (var file = new FileStream(outPath, FileMode.Create))
                        stream.WriteTo(file);

                    if (File.Exists(outPath) && new FileInfo(outPath).Length > 0)
                        outPngs.Add(outPath);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, but pages already written stay in the result.
                AppLogger.Error("PdfRenderer.Skia", ex);
            }
            return outPngs;
        }

        private static List<string> RenderPagesWithGhostscript(string pdfPath, int[] pages, string tmpDir)
        {
            var gs = FindGhostscriptExecutable();
            if (gs == null)
                return new List<string>();

            // Starts one Ghostscript process per run of consecutive pages, each bounded by
            // -dFirstPage and -dLastPage.
            foreach (var range in BuildRanges(pages))
            {
                int first = range.Item1;
                int last = range.Item2;

                // Ghostscript replaces %03d with its own counter starting at 001 for each run, and
                // the five-digit first page keeps names sortable: the run starting at page 7
                // writes gs-00007-001.png onward.
                var outPattern = Path.Combine(tmpDir, $"gs-{first:D5}-%03d.png");

                var args = new[]
                {
                    "-dSAFER", "-dNOPAUSE", "-dBATCH", "-sDEVICE=png16m", $"-r{GhostscriptDpi}",
                    "-dTextAlphaBits=4", "-dGraphicsAlphaBits=4",
                    $"-dFirstPage={first}", $"-dLastPage={last}", $"-sOutputFile={outPattern}", pdfPath
                };

                var psi = new ProcessStartInfo
                {
                    FileName = gs,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                foreach (var arg in args)
                    psi.ArgumentList.Add(arg);

                try
                {
                    using var proc = Process.Start(psi);
                    // Waits up to 20 seconds per run. A process still running then is killed, and
                    // start errors are ignored.
                    if (proc != null && !proc.WaitForExit(20000))
                        proc.Kill(entireProcessTree: true);
                }
                catch
                {
                }
            }

            // Returns every Ghostscript PNG in the folder sorted by name, so page order follows the
            // zero-padded file names; a PdfPig page file left by a failed render is not among them.
            return Directory.EnumerateFiles(tmpDir, "gs-*.png").OrderBy(n => n).ToList();
        }

        /// <summary>
        /// Groups sorted pages into inclusive runs of consecutive numbers. Example: [1, 2, 3, 7, 9,
        /// 10] gives (1, 3), (7, 7), (9, 10).
        /// </summary>
        private static (int, int)[] BuildRanges(int[] pages)
        {
            var ranges = new List<(int, int)>();
            if (pages.Length == 0)
                return ranges.ToArray();

            int runStart = pages[0];
            int runEnd = runStart;

            for (int i = 1; i < pages.Length; i++)
            {
                int page = pages[i];
                if (page == runEnd + 1)
                {
                    runEnd = page;
                }
                else
                {
                    ranges.Add((runStart, runEnd));
                    runStart = page;
                    runEnd = page;
                }
            }

            ranges.Add((runStart, runEnd));
            return ranges.ToArray();
        }

        private static string? FindGhostscriptExecutable()
        {
            var exes = new[] { "gswin64c.exe", "gswin32c.exe", "gs" };
            foreach (var exe in exes)
            {
                try
                {
                    var path = Which(exe);
                    if (!string.IsNullOrEmpty(path)) return path;
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Searches each PATH folder in order, then the current directory. A folder that makes
        /// Path.Combine throw is skipped.
        /// </summary>
        private static string? Which(string exe)
        {
            var paths = (Environment.GetEnvironmentVariable("PATH") ?? "")
                .Split(Path.PathSeparator);

            foreach (var dir in paths)
            {
                try
                {
                    var full = Path.Combine(dir, exe);
                    if (File.Exists(full)) return full;
                }
                catch { }
            }

            if (File.Exists(exe))
                return Path.GetFullPath(exe);

            return null;
        }
    }
}
