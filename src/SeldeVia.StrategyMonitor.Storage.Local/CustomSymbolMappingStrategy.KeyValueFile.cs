/*
 * Loads an editable key=value text file that maps custom symbols to strategy-center symbols, and
 * keeps the map current while the program runs. The constructor first makes sure the file exists.
 * It then loads the file and starts watching it. File events restart a 300 ms one-shot timer, and
 * the timer then rebuilds the whole map. CanHandle and Map only read whichever dictionary the
 * field holds at that moment.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class CustomSymbolMappingStrategy
{
    public sealed class KeyValueFile : ISymbolMappingStrategy, IDisposable
    {
        public static readonly string MappingDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "StrategyMonitor");

        public static readonly string MappingFilePath = Path.Combine(
            MappingDirectoryPath,
            "symbol-mapping.txt");

        private readonly string _path;
        private readonly FileSystemWatcher _watcher;
        private readonly Timer _debounceTimer;
        private readonly object _reloadLock = new();

        /// <summary>
        /// Keys compare case-insensitively, so "nq1" finds an entry written as "NQ1". The field is
        /// replaced by a newly built dictionary, never edited in place.
        /// </summary>
        private Dictionary<string, string> _symbolMapping = new(StringComparer.OrdinalIgnoreCase);

        public KeyValueFile(string? mappingFilePath = null)
        {
            _path = string.IsNullOrWhiteSpace(mappingFilePath) ? MappingFilePath : mappingFilePath;

            // The sample text written here starts every line with '#', so a new file loads as an
            // empty map until the user uncomments a line.
            EnsureSampleFileExists(_path);

            // 初次載入
            _symbolMapping = LoadFromFile(_path);

            // watcher
            var dir = Path.GetDirectoryName(_path);
            var name = Path.GetFileName(_path);

            // The timer is created disabled; only OnFileChanged arms it.
            _debounceTimer = new Timer(_ => SafeReload(), null, Timeout.Infinite, Timeout.Infinite);

            // If the path has no directory part, no watcher is made, and the map stays as first
            // loaded.
            if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir))
            {
                _watcher = new FileSystemWatcher(dir, name)
                {
                    NotifyFilter = NotifyFilters.FileName
                                 | NotifyFilters.Size
                                 | NotifyFilters.LastWrite
                                 | NotifyFilters.CreationTime
                };

                _watcher.Changed += OnFileChanged;
                _watcher.Created += OnFileChanged;
                _watcher.Renamed += OnFileChanged;
                _watcher.Deleted += OnFileChanged;
                _watcher.EnableRaisingEvents = true;
            }
        }

        public bool CanHandle(string symbol) => _symbolMapping.ContainsKey(symbol);

        public string Map(string symbol, bool mapToSymbolRoot)
        {
            if (_symbolMapping.TryGetValue(symbol, out var mappedSymbol))
            {
                // A hit returns the mapped root, or the root plus "-1": with NQ1=NQ, "NQ1" gives
                // "NQ" or "NQ-1". A miss returns the input unchanged with no suffix.
                return mapToSymbolRoot ? mappedSymbol : mappedSymbol + "-1";
            }

            return symbol;
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // Each event pushes the reload 300 ms later, so a burst of writes causes one reload
            // after the last of them.
            _debounceTimer.Change(dueTime: 300, period: Timeout.Infinite);
        }

        private void SafeReload()
        {
            lock (_reloadLock)
            {
                try
                {
                    // A deleted file reloads as an empty map. A read that throws keeps the
                    // previous map.
                    _symbolMapping = LoadFromFile(_path);
                }
                catch
                {
                    // ignore：轉檔進行中 / 檔案短暫不可讀 或 格式錯誤
                }
            }
        }

        private static Dictionary<string, string> LoadFromFile(string path)
        {
            Dictionary<string, string> result = new(StringComparer.OrdinalIgnoreCase);

            if (!File.Exists(path)) return result;

            var lines = File.ReadLines(path);

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (string.IsNullOrWhiteSpace(line)) continue;
                if (line.StartsWith('#')) continue;

                var idx = line.IndexOf('=');
                // Skips a line with no '=', or with '=' as its first or last character. Example:
                // "=NQ" and "NQ1=" are ignored.
                if (idx <= 0 || idx == line.Length - 1) continue;

                // Splits at the first '=', so "a=b=c" maps "a" to "b=c". For a repeated key, the
                // last line wins.
                var key = line[..idx].Trim();
                var value = line[(idx + 1)..].Trim();

                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) continue;

                result[key] = value;
            }

            return result;
        }

        public void Dispose()
        {
            if (_watcher is not null)
            {
                // Stops events before disposing the watcher, then disposes the timer.
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
            }

            _debounceTimer.Dispose();
            GC.SuppressFinalize(this);
        }

        private static void EnsureSampleFileExists(string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (File.Exists(path))
            {
                return;
            }

            string[] content =
            [
                "# Symbol 對應格式：自訂商品代碼=策略中心商品代碼",
                "# 說明：以 # 開頭的內容是註解，不會生效",
                "# 使用方式：將你要啟用的對應，刪除前面的 #",
                "#",
                "# 範例（預設為註解，請自行取消註解後使用）：",
                "# TXF1=TX",
                "# MXF1=MTX",
                "# NQ1=NQ",
                "# MNQ1=MNQ",
                "# ES1=ES",
                "# MES1=MES",
                "# YM1=YM",
                "# MYM1=MYM",
                "# HI1=HSI",
                "# MHI1=MSI",
                "# GC1=GC",
                "# CL1=CL"
            ];

            var text = string.Join(Environment.NewLine, content);

            File.WriteAllText(path, text);
        }
    }
}
