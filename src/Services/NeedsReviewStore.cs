/*
 * Keeps a persistent map from file path to review reason in needs_review.json under the roaming
 * application data folder. Every public method takes the same lock, loads the map once into a
 * cache and works on that cached dictionary. Setting or clearing a flag writes the whole map back
 * as indented JSON right away. A path needs review exactly when it is a key, so the flag is the
 * key's presence, not the stored text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PDFOrganizerWindows.Services
{
    /// <summary>
    /// Хранит список путей файлов, которые требуют проверки,
    /// вместе с причиной пометки.
    ///
    /// Хранится в папке AppData\Roaming\PDFSort.
    /// </summary>
    public class NeedsReviewStore
    {
        private const string FileName = "needs_review.json";

        private static readonly string SaveDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "PDFSort");

        private string StoragePath => Path.Combine(SaveDirectory, FileName);

        private static readonly object _lock = new object();
        /// <summary>
        /// Null until the first call. After that, every call works on this same dictionary
        /// instance, shared by every store instance, so the file is read at most once.
        /// </summary>
        private static Dictionary<string, string>? _cache;

        public NeedsReviewStore()
        {
            Directory.CreateDirectory(SaveDirectory);
        }

        public void SetNeedsReview(bool needsReview, string reviewReason, string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                // A null reason is stored as the text "true" so the key still exists. Keys use the
                // default ordinal comparer, so paths that differ only in letter case are separate
                // entries.
                if (needsReview)
                    data[path] = reviewReason ?? "true";
                else
                    data.Remove(path);
                Save(data);
            }
        }

        public bool NeedsReview(string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                return data.ContainsKey(path);
            }
        }

        public string? ReviewReason(string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                return data.TryGetValue(path, out var reason) ? reason : null;
            }
        }

        public void RemoveNeedsReview(string path)
        {
            lock (_lock)
            {
                var data = LoadAll();
                // Writes only when an entry was actually removed.
                if (data.Remove(path))
                    Save(data);
            }
        }

        /// <summary>
        /// A missing file yields an empty map. An unreadable or malformed one yields an empty map
        /// that is not cached, so the next call reads the file again and Save leaves it in place.
        /// </summary>
        private Dictionary<string, string> LoadAll()
        {
            if (_cache != null) return _cache;
            try
            {
                if (!File.Exists(StoragePath))
                {
                    _cache = new Dictionary<string, string>();
                    return _cache;
                }
                var json = File.ReadAllText(StoragePath);
                _cache = JsonSerializer.Deserialize<Dictionary<string, string>>(json)
                         ?? new Dictionary<string, string>();
            }
            catch
            {
                return new Dictionary<string, string>();
            }
            return _cache;
        }

        private void Save(Dictionary<string, string> data)
        {
            // Nothing is written over a file that could not be read.
            if (_cache == null) return;
            try
            {
                var options = new JsonSerializerOptions { WriteIndented = true };
                var json = JsonSerializer.Serialize(data, options);
                File.WriteAllText(StoragePath, json);
                // Because data is the cached dictionary itself, a failed write still leaves the
                // change in memory for later reads.
                _cache = data;
            }
            catch
            {
                // Best-effort.
            }
        }
    }
}
