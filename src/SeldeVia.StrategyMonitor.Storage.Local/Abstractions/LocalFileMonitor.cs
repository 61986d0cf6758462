using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SeldeVia.StrategyMonitor.Storage.Local.Events;
using SeldeVia.StrategyMonitor.Storage.Local.Enums;

namespace SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

/// <summary>
/// 本地文件监控器
/// </summary>
public abstract class LocalFileMonitor<TRawData> : ILocalFileMonitor<TRawData>
    where TRawData : class, IRawData, new()
{
    /// <summary>
    /// 文件夹路径
    /// </summary>
    public abstract string MonitoringDirectory { get; set; }

    /// <summary>
    /// 文件过滤器，使用通配符模式（如 *.pos）。
    /// </summary>
    public abstract ICollection<string> Filters { get; }

    /// <summary>
    /// 是否正在监视目录中文件的更改。
    /// </summary>  
    public abstract bool Started { get; protected set; }

    /// <summary>
    /// 文件监控器名称
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// 监控器模式
    /// </summary>
    public FileWatcherBehavior Behaviors { get; set; }

    /// <summary>
    /// 新数据事件
    /// </summary>
    public event EventHandler<RawDataEvent<TRawData>>? NewRawData;

    /// <summary>
    /// 监控器异常事件
    /// </summary>
    public event EventHandler<WatcherExceptionEvent>? Exception;

    // 记录策略名称及其文件内容哈希
    protected readonly Dictionary<string, long> _cache = new();

    protected int _lastLineIndex = 0;

    // 记录每个策略文件上次读取时的行数
    private readonly Dictionary<string, int> _lineCounts = new();

    protected IRawDataParser<TRawData> _parser;
    protected volatile bool _disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalFileMonitor{TRawData}"/> class.
    /// </summary>
    /// <param name="name">监控器名称</param>
    protected LocalFileMonitor(string name)
    {
        Name = name;
    }

    /// <summary>
    /// 附加数据解析器
    /// </summary>
    /// <param name="parser"></param>
    public void AttachParser(IRawDataParser<TRawData> parser)
    {
        _parser = parser;
    }

    /// <summary>
    /// 清除缓存
    /// </summary>
    protected virtual void ClearCache()
    {
        _cache.Clear();
        _lineCounts.Clear();
    }

    protected void RaiseRawDataEvent(object sender, string path, IEnumerable<TRawData> rawData, DateTime lastWriteTime)
    {
        NewRawData?.Invoke(sender, new RawDataEvent<TRawData>
        {
            Path = path,
            RawData = rawData,
            LastWriteTime = lastWriteTime
        });
    }

    protected void RaiseExceptionEvent(object sender, Exception ex, string path, string line)
    {
        Exception?.Invoke(sender, new WatcherExceptionEvent(ex, path, line));
    }

    /// <summary>
    /// Parses a file
    /// </summary>
    /// <param name="path">Path of the file to be parsed</param>
    protected void TryParseFile(string path)
    {
        // Changes that arrive after disposal are ignored without any event.
        if (_disposed) return;
        if (_parser == null)
        {
            // A missing parser is reported through the exception event rather than thrown, so the
            // watcher keeps running.
            RaiseExceptionEvent(this, new InvalidOperationException("Parser cannot be null."), path, "");
            return;
        }

        string strategyName = FileHelper.GetStrategyNameByFile(path);
        // 读取文件每一行
        List<string> lines = FileHelper.ReadLines(path);
        // An empty file raises neither a data event nor an exception event.
        if (lines.Count == 0) return;

        // 根据模式处理
        if (Behaviors.HasFlag(FileWatcherBehavior.IgnoreFirstLine))
        {
            // The header is removed before any reversal, so the first physical line of the file is
            // the one dropped.
            lines.RemoveAt(0);
        }

        if (Behaviors.HasFlag(FileWatcherBehavior.ReverseLine))
        {
            lines.Reverse();
        }

        if (Behaviors.HasFlag(FileWatcherBehavior.RememberLastLine))
        {
            using var md5 = MD5.Create();
            // The hash covers the lines after header removal and reversal, joined with no
            // separator, so it changes only when that processed content changes.
            var digest = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join("", lines)));
            // Only the first 8 bytes of the MD5 digest become the cached id for the strategy.
            var id = BitConverter.ToInt64(digest, 0);

            // Unchanged content for this strategy returns before parsing, so no data event is
            // raised.
            if (IsSameContent(strategyName, id)) return;

            _cache[strategyName] = id;
            // Later parsing starts at this index: at the lines the file gained since its last read,
            // or at its final line on a first read or when it did not grow. For example, 10 lines
            // after 7 give index 7 and three parsed lines; 10 lines read first give index 9 and one.
            // Without this flag the field keeps whatever value it last held.
            _lastLineIndex = _lineCounts.TryGetValue(strategyName, out var lastCount) && lastCount < lines.Count
                ? lastCount
                : lines.Count - 1;
            _lineCounts[strategyName] = lines.Count;
        }

        var rawData = new List<TRawData>();
        // 从上次读取后新增的第一行开始（首次读取或文件未增长时为最后一行），避免重复读取
        foreach (var line in lines.Skip(_lastLineIndex).ToList())
        {
            try
            {
                var data = _parser.Parse(line);
                // A record is rejected when any public property is null or its ToString() is
                // empty.
                if (data.GetType().GetProperties().Any(p => string.IsNullOrEmpty(p.GetValue(data)?.ToString())))
                {
                    RaiseExceptionEvent(this, new InvalidOperationException("All properties must not be empty string."), path, line);
                    continue;
                }
                rawData.Add(data);
            }
            catch (Exception ex)
            {
                // A failing line is reported with its text, and the loop goes on with the
                // remaining lines.
                RaiseExceptionEvent(this, ex, path, line);
            }
        }
        // This event is raised even when every line failed and the list is empty.
        RaiseRawDataEvent(this, path, rawData, File.GetLastWriteTime(path));
    }

    /// <summary>
    /// Checks whether the content hash equals the cached hash of the strategy
    /// </summary>
    /// <param name="strategyName">Strategy name</param>
    /// <param name="hash">Hash value</param>
    /// <returns></returns>
    private bool IsSameContent(string strategyName, long hash)
    {
        _cache.TryGetValue(strategyName, out long originHash);
        return originHash == hash;
    }

    public abstract void Dispose();
    public abstract void Start();
    public abstract void Stop();
}
