/*
 * Runs Tesseract text recognition on one image file and returns the text wrapped in an OcrResult.
 * The constructor fixes the tessdata folder and the language list once. Each RecognizeFromImage
 * call then builds a fresh engine, loads the image and processes it, disposing all three before
 * returning.
 */
using System;
using System.IO;
using Tesseract;

namespace PDFOrganizerWindows.Services
{
    public class OcrResult
    {
        public string Text { get; set; } = string.Empty;
    }

    public class OcrService
    {
        private readonly string _tessDataPath;
        private readonly string _languages;

        /// <summary>
        /// If no path is given and no candidate folder exists, the path becomes empty text;
        /// TessdataAvailable is then false and every recognition returns empty text. Languages use
        /// the plus-separated form that TesseractEngine takes.
        /// </summary>
        public OcrService(string? tessDataPath = null, string? languages = null)
        {
            _tessDataPath = tessDataPath ?? FindDefaultTessDataPath() ?? string.Empty;
            _languages = languages ?? "rus+eng+deu+spa";
        }

        public bool TessdataAvailable => Directory.Exists(_tessDataPath);

        public OcrResult RecognizeFromImage(string imagePath)
        {
            var result = new OcrResult();
            // A missing image, missing tessdata or an exception all give the same empty result, so
            // callers cannot tell them apart from a blank page.
            if (!File.Exists(imagePath)) return result;
            if (!TessdataAvailable) return result;

            try
            {
                using (var engine = new TesseractEngine(_tessDataPath, _languages, EngineMode.Default))
                using (var img = Pix.LoadFromFile(imagePath))
                using (Page page = engine.Process(img))
                {
                    var text = page.GetText();
                    result.Text = text ?? string.Empty;
                }
            }
            catch
            {
                result.Text = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Returns the first existing candidate in the order below, or null when none exists. Each
        /// probe swallows its own errors.
        /// </summary>
        private static string? FindDefaultTessDataPath()
        {
            // 1) Рядом с exe (для упакованного приложения)
            try
            {
                var exeDir = AppContext.BaseDirectory;
                var beside = Path.Combine(exeDir, "tessdata");
                if (Directory.Exists(beside)) return beside;
            }
            catch { }

            // 2) Системный Common AppData/tessdata
            try
            {
                var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var programData = Path.Combine(common, "tessdata");
                if (Directory.Exists(programData)) return programData;
            }
            catch { }

            // 3) AppData/Roaming\PDFOrganizerWindows/tessdata
            try
            {
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var custom = Path.Combine(appData, "PDFOrganizerWindows", "tessdata");
                if (Directory.Exists(custom)) return custom;
            }
            catch { }

            return null;
        }
    }
}
