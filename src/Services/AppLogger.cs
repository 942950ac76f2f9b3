/*
 * Writes errors and warnings, with time and source, to PDFSort\app.log in the roaming app-data
 * folder and to the debug trace. Logging never throws: a failed write is dropped.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PDFOrganizerWindows.Services;

public static class AppLogger
{
    private static readonly object Gate = new();

    private static readonly string LogPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFSort", "app.log");

    public static void Error(string source, Exception ex) => Write("ERROR", source, ex.ToString());

    public static void Warn(string source, string message) => Write("WARN", source, message);

    private static void Write(string level, string source, string message)
    {
        var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {source}: {message}";
        Debug.WriteLine(line);
        try
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath)!);
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
        catch
        {
            // The log is best effort.
        }
    }
}
