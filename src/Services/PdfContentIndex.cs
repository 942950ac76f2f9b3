/*
 * Keeps extracted text per file path in a case-insensitive dictionary guarded by one lock, so
 * callers on different threads see a consistent map. Setting text trims it to the per-file cap and
 * treats blank text as removal. Moving re-keys an entry when a file is renamed.
 */
using System;
using System.Collections.Generic;

namespace PDFOrganizerWindows.Services
{
    /// <summary>
    /// In-memory search index: file path → extracted text content.
    ///
    /// Nothing is written to disk.
    /// </summary>
    public class PdfContentIndex
    {
        /// <summary>
        /// Cap the stored text per file so one very large PDF (a full novel,
        /// a scanned manual) can't balloon memory across thousands of entries.
        /// </summary>
        private const int MaxCharsPerFile = 100_000;

        /// <summary>
        /// Ordinal ignore-case keys make C:\a.pdf and c:\A.PDF the same entry.
        /// </summary>
        private readonly Dictionary<string, string> _index =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly object _lock = new object();

        public PdfContentIndex()
        {
        }

        /// <summary>Number of files currently indexed.</summary>
        public int Count
        {
            get { lock (_lock) return _index.Count; }
        }

        public string? GetText(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            lock (_lock)
            {
                return _index.TryGetValue(path, out var text) ? text : null;
            }
        }

        public void SetText(string path, string text)
        {
            if (string.IsNullOrWhiteSpace(path)) return;
            if (text == null) text = string.Empty;
            // Truncation happens before the lock, so only the first 100,000 characters are ever
            // kept. Text that is blank after that removes the entry instead of storing empty
            // content.
            if (text.Length > MaxCharsPerFile) text = text.Substring(0, MaxCharsPerFile);

            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(text))
                    _index.Remove(path);
                else
                    _index[path] = text;
            }
        }

        public void Remove(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return;
            lock (_lock)
            {
                _index.Remove(path);
            }
        }

        /// <summary>
        /// Moves the indexed text of a renamed or moved file to its new path.
        /// </summary>
        public void Move(string oldPath, string newPath)
        {
            // Paths that are equal ignoring case are skipped, since in this map they already name
            // the same entry.
            if (string.IsNullOrWhiteSpace(oldPath) || string.IsNullOrWhiteSpace(newPath) ||
                string.Equals(oldPath, newPath, StringComparison.OrdinalIgnoreCase)) return;

            lock (_lock)
            {
                if (!_index.TryGetValue(oldPath, out var text)) return;
                _index.Remove(oldPath);
                // Any existing entry at newPath is overwritten.
                _index[newPath] = text;
            }
        }
    }
}
