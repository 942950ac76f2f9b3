/*
 * SHA-256 of a file as lowercase hex, and the set of hashes of every PDF under a library root.
 * An unreadable file gives null and is left out of the set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace PDFOrganizerWindows.Services;

public class HashService : IHashService
{
    public string ComputeSha256(string filePath)
    {
        try
        {
            using var stream = File.OpenRead(filePath);
            return Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
        }
        catch
        {
            return null!;
        }
    }

    /// <summary>
    /// A missing root gives an empty set.
    /// </summary>
    public HashSet<string> LibraryHashes(string libraryRoot)
    {
        var hashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrWhiteSpace(libraryRoot) || !Directory.Exists(libraryRoot))
            return hashes;

        var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
        foreach (var file in Directory.EnumerateFiles(libraryRoot, "*.pdf", options))
        {
            var hash = ComputeSha256(file);
            if (hash != null)
                hashes.Add(hash);
        }
        return hashes;
    }
}
