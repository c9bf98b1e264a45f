/*
 * Static helpers shared by the watchers and the strategy storage for reading signal files,
 * validating and preparing the watched folder, and naming strategies after their files.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Text.RegularExpressions;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public static class FileHelper
{
    public static List<string> ReadLines(string path)
    {
        var lines = new List<string>();

        // FileShare.ReadWrite lets the read succeed while another process still holds the file
        // open for writing.
        using var fileStream = new FileStream(path,
            System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        using var streamReader = new StreamReader(fileStream, Encoding.GetEncoding(950));

        while (!streamReader.EndOfStream)
        {
            var line = streamReader.ReadLine();

            // Empty lines are skipped, so a blank file yields an empty list.
            if (!string.IsNullOrEmpty(line))
            {
                lines.Add(line);
            }
        }

        return lines;
    }

    /// <summary>
    /// Accepts only drive-rooted paths: C:\Signals passes, while a relative path such as Signals or
    /// a UNC path fails, as does any / : * ? " &lt; &gt; | after the drive prefix.
    /// </summary>
    public static bool IsValidPathFormat(string path) =>
        Regex.IsMatch(path, @"^[a-zA-Z]:\\[^\/:*?""<>|]*$");

    public static void CreateDirectoryIfNotExists(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// For example, C:\Data\Alpha.txt yields Alpha, which the watchers use as the last-line cache
    /// key.
    /// </summary>
    public static string GetStrategyNameByFile(string path) =>
        Path.GetFileNameWithoutExtension(path);

    public static IsolatedStorageFile GetIsolatedStorageFile()
    {
        try
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }
        catch
        {
            return IsolatedStorageFile.GetUserStoreForAssembly();
        }
    }
}
