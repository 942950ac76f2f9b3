/*
 * Opens files, shows them in the file manager and deletes to the recycle bin. On Windows it uses
 * the shell and the Visual Basic recycle-bin call; elsewhere xdg-open and the freedesktop trash
 * (files/ and info/ under $XDG_DATA_HOME/Trash).
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PDFOrganizerWindows.Services;

public static class FileOperationsService
{
    public static void OpenFile(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo(OperatingSystem.IsWindows() ? path : "xdg-open", OperatingSystem.IsWindows() ? "" : Quote(path))
            {
                UseShellExecute = OperatingSystem.IsWindows()
            });
        }
        catch (Exception ex)
        {
            AppLogger.Error("FileOperations.OpenFile", ex);
        }
    }

    /// <summary>
    /// A file is shown selected in Explorer on Windows; elsewhere its folder is opened.
    /// </summary>
    public static void OpenInExplorer(string path)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                Process.Start("explorer.exe", File.Exists(path) ? $"/select,\"{path}\"" : Quote(path));
                return;
            }
            var folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path) ?? path;
            Process.Start(new ProcessStartInfo("xdg-open", Quote(folder)) { UseShellExecute = false });
        }
        catch (Exception ex)
        {
            AppLogger.Error("FileOperations.OpenInExplorer", ex);
        }
    }

    /// <summary>
    /// Moves a file or folder to the recycle bin; false when it does not exist or cannot be moved.
    /// </summary>
    public static bool DeleteToRecycleBin(string path)
    {
        try
        {
            bool isDirectory = Directory.Exists(path);
            if (!isDirectory && !File.Exists(path)) return false;

            if (OperatingSystem.IsWindows())
            {
                if (isDirectory)
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path,
                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                else
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path,
                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                return true;
            }

            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrWhiteSpace(dataHome))
                dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            var filesDir = Path.Combine(dataHome, "Trash", "files");
            var infoDir = Path.Combine(dataHome, "Trash", "info");
            Directory.CreateDirectory(filesDir);
            Directory.CreateDirectory(infoDir);

            // The trashed name must be free in files/ and info/, so "a.pdf" becomes "a (1).pdf".
            var fullPath = Path.GetFullPath(path);
            var name = Path.GetFileName(fullPath.TrimEnd(Path.DirectorySeparatorChar));
            var trashName = name;
            for (int i = 1; File.Exists(Path.Combine(filesDir, trashName)) || Directory.Exists(Path.Combine(filesDir, trashName))
                 || File.Exists(Path.Combine(infoDir, trashName + ".trashinfo")); i++)
                trashName = $"{Path.GetFileNameWithoutExtension(name)} ({i}){Path.GetExtension(name)}";

            File.WriteAllText(Path.Combine(infoDir, trashName + ".trashinfo"),
                $"[Trash Info]\nPath={Uri.EscapeDataString(fullPath).Replace("%2F", "/")}\nDeletionDate={DateTime.Now:yyyy-MM-ddTHH:mm:ss}\n");
            var target = Path.Combine(filesDir, trashName);
            if (isDirectory)
            {
                try { Directory.Move(fullPath, target); }
                catch (IOException) { CopyDirectory(fullPath, target); Directory.Delete(fullPath, true); }
            }
            else
            {
                File.Move(fullPath, target);
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger.Error("FileOperations.DeleteToRecycleBin", ex);
            return false;
        }
    }

    // Directory.Move cannot cross file systems, so a folder on another volume is copied first.
    private static void CopyDirectory(string source, string target)
    {
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(source))
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(source))
            CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
    }

    private static string Quote(string path) => "\"" + path.Replace("\"", "\\\"") + "\"";
}
