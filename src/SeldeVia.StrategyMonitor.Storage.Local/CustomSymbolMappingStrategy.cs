/*
 * Maps raw symbols through a user-editable JSON table kept in symbol-mapping.json, either in the
 * .melderia folder under the user profile or in a directory the caller gives. The constructor
 * loads the table first and then starts a FileSystemWatcher on that one file. Each last-write
 * change, and each watcher error, reloads the table in place. CanHandle accepts every symbol, so
 * this strategy acts as a catch-all. Map cuts a symbol down to its leading part before the lookup.
 * Dispose releases the watcher.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Text.Json;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class CustomSymbolMappingStrategy : ISymbolMappingStrategy, IDisposable
{
    private readonly string settingsPath;
    private readonly IFileSystem fsWrapper;
    private readonly FileSystemWatcher? watcher;
    /// <summary>
    /// This field is static, so all instances share one table. Whichever instance loads last, from
    /// its own directory, replaces the table for every instance.
    /// </summary>
    private static SymbolMappingSettings _settings = new();

    /// <summary>
    /// 預設要監聽的目錄。%USERPROFILE% 可透過
    /// Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) 動態求得。
    /// </summary>
    private static readonly string DefaultDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".melderia");

    public CustomSymbolMappingStrategy()
        : this(new FileSystem(), DefaultDir)
    { }

    /// <summary>
    /// 若測試需要指定設定檔所在的目錄，可使用這個建構子。
    /// </summary>
    /// <param name="dir"></param>
    public CustomSymbolMappingStrategy(string dir)
        : this(new FileSystem(), dir)
    {
    }

    public CustomSymbolMappingStrategy(IFileSystem fileSystem, string dir)
    {
        fsWrapper = fileSystem;
        settingsPath = fileSystem.Path.Combine(dir, "symbol-mapping.json");

        // Loading runs before the directory is created. A missing directory therefore counts as a
        // missing file and yields an empty table.
        LoadSettings();

        // FileSystemWatcher rejects a missing directory, so it is created first.
        fileSystem.Directory.CreateDirectory(dir);

        // 監聽 symbol-mapping.json 的修改
        watcher = new FileSystemWatcher(dir, "symbol-mapping.json")
        {
            NotifyFilter = NotifyFilters.LastWrite,   // 只要最後寫入時間改變
            EnableRaisingEvents = true
        };
        watcher.Changed += OnSettingsChanged;
        watcher.Error += OnWatcherError;
    }

    /// <summary>
    /// 從 JSON 路徑載入設定，若檔案不存在則初始化為空設定
    /// </summary>
    private void LoadSettings()
    {
        string json;
        try
        {
            // 若檔案不存在或內容為空白，直接建立新物件
            if (!fsWrapper.File.Exists(settingsPath) || string.IsNullOrWhiteSpace(fsWrapper.File.ReadAllText(settingsPath)))
            {
                _settings = new SymbolMappingSettings();
                return;
            }

            json = fsWrapper.File.ReadAllText(settingsPath);
        }
        catch (IOException)
        {
            // Still held open by its writer: the current table stays until the next change.
            return;
        }

        try
        {
            _settings = JsonSerializer.Deserialize<SymbolMappingSettings>(json)
                        ?? new SymbolMappingSettings();
        }
        catch
        {
            // Malformed JSON leaves an empty table, not the previous one.
            _settings = new SymbolMappingSettings();
        }
    }

    public bool CanHandle(string symbol) => true;
    /// <summary>
    /// Cuts the symbol at its first digit, '@' or space, then looks up that prefix. For "ABC12" the
    /// cut falls at index 3, so "ABC" is looked up. A symbol with none of these characters comes
    /// back unchanged, and mapToSymbolRoot is not read.
    /// </summary>
    public string Map(string symbol, bool mapToSymbolRoot)
    {
        int length = symbol.Length;
        for (int i = 0; i < length; i++)
        {
            if (char.IsDigit(symbol[i]) || symbol[i] == '@' || symbol[i] == ' ')
            {
                symbol = TryConvertSymbol(symbol[..i]);
                break;
            }
        }
        return symbol;
    }

    public string TryConvertSymbol(string? rawSymbol)
    {
        // The RawSymbol match ignores case, and with duplicate entries the first one wins. With no
        // match the prefix itself is returned, and a null prefix becomes an empty string.
        return _settings.SymbolMappings.FirstOrDefault(x
             => string.Equals(rawSymbol, x.RawSymbol, StringComparison.OrdinalIgnoreCase))?.Symbol ?? rawSymbol ?? string.Empty;
    }

    private void OnSettingsChanged(object sender, FileSystemEventArgs e)
    {
        Debug.WriteLine($"OnSettingsChanged: {e.FullPath}");

        LoadSettings();
    }

    private void OnWatcherError(object sender, ErrorEventArgs e)
    {
        Debug.WriteLine($"OnWatcherError: {e.GetException()}");

        watcher!.EnableRaisingEvents = false;  // 關掉監聽
        // Turning raising off and on restarts the watcher. The reload that follows picks up any
        // change whose event was lost.
        watcher!.EnableRaisingEvents = true;   // 再開啟
        LoadSettings();
    }

    public void Dispose()
    {
        Debug.WriteLine($"Dispose: {nameof(CustomSymbolMappingStrategy)}");

        watcher?.Dispose();
    }

    public class SymbolMappingSettings
    {
        public List<SymbolMapping> SymbolMappings { get; set; } = [];
    }

    public class SymbolMapping
    {
        public string RawSymbol { get; set; } = string.Empty;
        public string Symbol { get; set; } = string.Empty;
    }
}
