/*
 * Caches each PDF's page count by path in page_counts.json under the roaming application data
 * folder, with writes batched. Every public method locks, loads the map once into a cache and
 * edits it in place. Changes are counted, and the whole map is rewritten only when the count
 * reaches the threshold or Flush is called. Until then the new counts exist only in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PDFOrganizerWindows.Services
{
    /// <summary>
    /// Хранит список путей PDF-файлов и их количество страниц.
    ///
    /// Хранится в папке AppData\Roaming\PDFSort.
    /// </summary>
    public class PageCountStore
    {
        private const string FileName = "page_counts.json";
        /// <summary>
        /// Example: 24 changed entries stay in memory only; the 25th change writes the whole map
        /// and resets the counter to zero.
        /// </summary>
        private const int BatchFlushThreshold = 25;

        private static readonly string SaveDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "PDFSort");

        private string StoragePath => Path.Combine(SaveDirectory, FileName);

        private static readonly object _lock = new object();
        private static Dictionary<string, int>? _cache;
        private static int _unsavedChanges;

        public PageCountStore()
        {
            try { Directory.CreateDirectory(SaveDirectory); } catch { }
        }

        public void SetPageCount(string path, int pageCount)
        {
            lock (_lock)
            {
                var data = LoadAll();
                // Storing the same value again is not counted as a change, so rescans of unchanged
                // files cause no writes.
                if (!data.TryGetValue(path, out var current) || current != pageCount)
                {
                    data[path] = pageCount;
                    _unsavedChanges++;
                    if (_unsavedChanges >= BatchFlushThreshold)
                        Save(data);
                }
            }
        }

        public int? GetPageCount(string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                return data.TryGetValue(path, out var count) ? count : null;
            }
        }

        public void Remove(string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                if (data.Remove(path))
                {
                    _unsavedChanges++;
                    if (_unsavedChanges >= BatchFlushThreshold)
                        Save(data);
                }
            }
        }

        /// <summary>
        /// Принудительно сбрасывает накопленные изменения на диск.
        /// Вызывать после серии сканирований, чтобы ничего не потерять.
        /// </summary>
        public void Flush()
        {
            lock (_lock)
            {
                // Returns when no change is pending. A null cache means nothing was ever loaded,
                // so no change can be pending either.
                if (_unsavedChanges == 0 || _cache == null) return;
                Save(_cache);
            }
        }

        /// <summary>
        /// A missing, unreadable or malformed file gives an empty map; only a missing file's is
        /// cached, so an unreadable one is read again next time and Save leaves it in place.
        /// </summary>
        private Dictionary<string, int> LoadAll()
        {
            if (_cache != null) return _cache;
            try
            {
                if (!File.Exists(StoragePath))
                {
                    _cache = new Dictionary<string, int>();
                    return _cache;
                }
                var json = File.ReadAllText(StoragePath);
                _cache = JsonSerializer.Deserialize<Dictionary<string, int>>(json)
                         ?? new Dictionary<string, int>();
            }
            catch
            {
                return new Dictionary<string, int>();
            }
            return _cache;
        }

        private void Save(Dictionary<string, int> data)
        {
            // Nothing is written over a file that could not be read.
            if (_cache == null) return;
            try
            {
                var options = new JsonSerializerOptions { WriteIndented = true };
                var json = JsonSerializer.Serialize(data, options);
                File.WriteAllText(StoragePath, json);
                _cache = data;
                // The counter resets only after a successful write. On failure it stays at or
                // above the threshold, so each later change retries the save.
                _unsavedChanges = 0;
            }
            catch
            {
                // Best-effort: не критично для работы, если файл
                // временно недоступен.
            }
        }
    }
}
