/*
 * Supplies the path of a PNG thumbnail of a PDF's first page. It checks, in order, an in-memory
 * map, a remembered failure, the PNG on disk under the local app data folder, and finally renders
 * one. Disk files are named from the PDF's size and last write time, so editing a PDF changes its
 * key and forces a new render. Concurrent requests for the same PDF share one task, and the render
 * gate lets only one render run at a time across all PDFs. The disk folder is trimmed once, when
 * the service is constructed.
 */
namespace PDFOrganizerWindows.Services;

/// <summary>
/// Caches first-page thumbnails only for documents in the library.
/// Bounded memory cache for UI + disk cache keyed by file size + mtime (auto-invalidates on change).
/// Single on-demand render per request; in-flight dedupe; rendering via queue (RenderAndCacheAsync).
/// </summary>
public class PreviewCacheService
{
    private const int MaxMemoryEntries = 600;
    private const int MaxDiskFiles = 4000;

    private static readonly string CacheDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "PDFSort", "thumbnails");

    /// <summary>
    /// Maps a PDF path to its PNG file name; an entry is used only while that name still matches
    /// the file's current key.
    /// </summary>
    private readonly Dictionary<string, string> _cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Maps a PDF path to the key that failed to render, so an unchanged file is not retried but a
    /// changed one is.
    /// </summary>
    private readonly Dictionary<string, string> _failed = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Task<string?>> _inFlight = new(StringComparer.OrdinalIgnoreCase);
    private readonly SemaphoreSlim _renderGate = new(1, 1);
    private readonly object _lock = new();
    private readonly PdfRendererService _renderer = new();

    public PreviewCacheService()
    {
        try
        {
            Directory.CreateDirectory(CacheDir);
            // Errors from creating or pruning the folder are ignored; later lookups then fall
            // through to rendering.
            PruneDiskCache();
        }
        catch { }
    }

    public async Task<string?> GetCachedThumbnailAsync(string pdfPath)
    {
        if (string.IsNullOrWhiteSpace(pdfPath) || !File.Exists(pdfPath))
            return null;

        string key = ComputeKey(pdfPath);

        lock (_lock)
        {
            // A memory hit whose PNG has since been deleted is dropped and rendered again below.
            if (_cache.TryGetValue(pdfPath, out var cachedFile) && cachedFile == key + ".png")
            {
                string fullPath = Path.Combine(CacheDir, cachedFile);
                if (File.Exists(fullPath))
                    return fullPath;
                _cache.Remove(pdfPath);
            }

            if (_failed.TryGetValue(pdfPath, out var failedKey) && failedKey == key)
                return null;
        }

        string thumbPath = Path.Combine(CacheDir, key + ".png");
        if (File.Exists(thumbPath))
        {
            lock (_lock) { _cache[pdfPath] = key + ".png"; }
            return thumbPath;
        }

        Task<string?> work;
        bool created;
        lock (_lock)
        {
            // Only the caller that started the task removes it from _inFlight once it completes;
            // callers who joined just await the same result.
            if (_inFlight.TryGetValue(pdfPath, out var existing))
            {
                work = existing;
                created = false;
            }
            else
            {
                work = RenderAndCacheAsync(pdfPath, key, thumbPath);
                _inFlight[pdfPath] = work;
                created = true;
            }
        }

        try { return await work; }
        finally
        {
            if (created)
                lock (_lock) { _inFlight.Remove(pdfPath); }
        }
    }

    private async Task<string?> RenderAndCacheAsync(string pdfPath, string key, string thumbPath)
    {
        try
        {
            await _renderGate.WaitAsync();
            try
            {
                // Rendering runs on the thread pool and asks for page 1 only; the first PNG
                // returned is copied over any existing thumbnail for the key.
                var pngs = await Task.Run(() =>
                    _renderer.RenderPagesToPng(pdfPath, new[] { 1 }));

                if (pngs.Count > 0 && File.Exists(pngs[0]))
                {
                    File.Copy(pngs[0], thumbPath, overwrite: true);
                    // The copy is kept; the render's temp folder goes.
                    try { Directory.Delete(Path.GetDirectoryName(pngs[0])!, recursive: true); } catch { }
                    lock (_lock) { AddToMemoryCache(pdfPath, key); }
                    return thumbPath;
                }
            }
            finally { _renderGate.Release(); }
        }
        catch (Exception ex)
        {
            AppLogger.Error("PreviewCache", ex);
        }

        // Reached on an empty render result or on any exception; the failure is remembered for
        // this key.
        lock (_lock) { _failed[pdfPath] = key; }
        return null;
    }

    /// <summary>
    /// Must be called under _lock. Past 600 entries, one key is removed: whichever the dictionary
    /// enumerates first.
    /// </summary>
    private void AddToMemoryCache(string pdfPath, string key)
    {
        _cache[pdfPath] = key + ".png";
        if (_cache.Count > MaxMemoryEntries)
        {
            var first = _cache.Keys.FirstOrDefault();
            if (first != null) _cache.Remove(first);
        }
    }

    private static string ComputeKey(string path)
    {
        try
        {
            var fi = new FileInfo(path);
            // For example, a 52000-byte file gets a key of 52000_ followed by its UTC write time
            // in ticks.
            return $"{fi.Length}_{fi.LastWriteTimeUtc.Ticks}";
        }
        catch
        {
            // If the file info cannot be read, the key falls back to a hash of the path string.
            return "unknown_" + path.GetHashCode().ToString("x8");
        }
    }

    private static void PruneDiskCache()
    {
        // Sorts newest first by write time and deletes everything from index 4000 on; a file that
        // cannot be deleted is skipped.
        var files = Directory.EnumerateFiles(CacheDir, "*.png")
            .Select(f => new FileInfo(f))
            .OrderByDescending(f => f.LastWriteTimeUtc)
            .ToList();

        for (int i = MaxDiskFiles; i < files.Count; i++)
        {
            try { files[i].Delete(); } catch { }
        }
    }
}
