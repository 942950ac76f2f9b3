/*
 * Computes a file's SHA-256 hash and gathers the set of hashes under a library root.
 */
namespace PDFOrganizerWindows.Services;

public interface IHashService
{
    string ComputeSha256(string filePath);
    HashSet<string> LibraryHashes(string libraryRoot);
}
