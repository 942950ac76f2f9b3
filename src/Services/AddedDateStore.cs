/*
 * Keeps a per-path added date in a JSON file in the user's application data folder. Each date is
 * stored as seconds since the Unix epoch in UTC and read back in local time. The file is read once
 * into a cache, and every write rewrites the whole file. All public calls take one lock, so cache
 * and file change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PDFOrganizerWindows.Services
{
    /// <summary>
    /// Persists added dates per PDF file path so they survive app relaunches.
    /// Stores a JSON file in %APPDATA%\PDFSort\added_dates.json.
    /// </summary>
    public class AddedDateStore
    {
        private static readonly string SaveDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "PDFSort");
        private const string FileName = "added_dates.json";

        private string StoragePath => Path.Combine(SaveDirectory, FileName);

        /// <summary>
        /// Null until the first LoadAll. After that, reads never touch the disk again.
        /// </summary>
        private static Dictionary<string, double>? _cache;
        private static readonly object _lock = new();

        public AddedDateStore()
        {
            try { Directory.CreateDirectory(SaveDirectory); } catch { }
        }

        public void SetAddedDate(string path, DateTime date)
        {
            lock (_lock)
            {
                var dict = LoadAll();
                // The date is stored as UTC seconds. For example, 1970-01-01 00:01 UTC gives 60.
                // Keys are compared case-sensitively, so paths differing only in case are kept
                // separately.
                dict[path] = (date.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
                // LoadAll returns the cached dictionary itself, so the change is already in memory
                // even if writing the file fails; a file that could not be read is not cached.
                Save(dict);
            }
        }

        public DateTime? GetAddedDate(string path)
        {
            lock (_lock)
            {
                if (!LoadAll().TryGetValue(path, out var secs)) return null;
                // Seconds out of DateTime's range make AddSeconds throw; such a value is read as
                // no date.
                try { return DateTime.UnixEpoch.AddSeconds(secs).ToLocalTime(); }
                catch { return null; }
            }
        }

        public void RemoveAddedDate(string path)
        {
            lock (_lock)
            {
                var dict = LoadAll();
                if (dict.Remove(path))
                    Save(dict);
            }
        }

        public void ClearAll()
        {
            lock (_lock)
            {
                _cache = new Dictionary<string, double>();
                Save(_cache);
            }
        }

        // MARK: - Private

        private Dictionary<string, double> LoadAll()
        {
            // A missing, unreadable or malformed file, or JSON null, all yield an empty dictionary
            // and never an exception. Only a missing file's is cached, so an unreadable or malformed
            // file is read again by the next call and Save leaves it in place.
            if (_cache != null) return _cache;
            try
            {
                if (!File.Exists(StoragePath)) { _cache = new(); return _cache; }
                var json = File.ReadAllText(StoragePath);
                _cache = JsonSerializer.Deserialize<Dictionary<string, double>>(json) ?? new();
            }
            catch { return new(); }
            return _cache;
        }

        private void Save(Dictionary<string, double> data)
        {
            // Nothing is written over a file that could not be read.
            if (_cache == null) return;
            try
            {
                var json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(StoragePath, json);
                // The cache is replaced only after the file is written.
                _cache = data;
            }
            catch { }
        }
    }
}
