/*
 * Gathers file-system helpers for the monitors: reading a text file line by line, checking a
 * path's format, creating a directory, naming a strategy after its file, and getting an isolated
 * storage store.
 */
using System.IO.IsolatedStorage;
using System.Text;
using System.Text.RegularExpressions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public static class FileHelper
{
    public static List<string> ReadLines(string path)
    {
        var lines = new List<string>();

        // FileShare.ReadWrite lets a file be read while another process still holds it open for
        // writing.
        using var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var reader = new StreamReader(fileStream, Encoding.GetEncoding(950));

        while (!reader.EndOfStream)
        {
            var line = reader.ReadLine();
            // Blank and whitespace-only lines are dropped. Kept lines are added untrimmed.
            if (!string.IsNullOrWhiteSpace(line?.Trim()))
            {
                lines.Add(line);
            }
        }

        return lines;
    }

    public static bool IsValidPathFormat(string path)
    {
        // Accepts only drive-letter absolute paths. "C:\StrategyMonitor\XQ" passes, while
        // "\\server\share" and relative paths fail. Any / : * ? " < > | after the root also fails.
        string regexPattern = @"^[a-zA-Z]:\\[^\/:*?""<>|]*$";
        return Regex.IsMatch(path, regexPattern);
    }

    public static void CreateDirectoryIfNotExists(string path)
    {
        if (Directory.Exists(path))
        {
            return;
        }

        Directory.CreateDirectory(path);
    }

    /// <summary>
    /// 取得策略名稱，根據檔案路徑。
    /// <para>
    /// 範例:
    /// <code>
    /// StrategyName = "BollingerBreakout"
    /// </code>
    /// </para>
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string GetStrategyNameByFile(string path)
    {
        // "C:\pos\BollingerBreakout.pos" gives "BollingerBreakout".
        return Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// 取得 IsolatedStorageFile. 如果沒有試用過 MSIX 打包應用程式，則使用 <see cref="IsolatedStorageFile.GetUserStoreForAssembly()"/> 取得。
    /// </summary>
    /// <returns></returns>
    public static IsolatedStorageFile GetIsolatedStorageFile()
    {
        try
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }
        catch
        {
            // Any exception from the application store leads to this assembly-scoped store.
            return IsolatedStorageFile.GetUserStoreForAssembly();
        }
    }
}
