using System;
using System.Collections.Generic;
using SeldeVia.StrategyMonitor.Storage.Local.Enums;
using SeldeVia.StrategyMonitor.Storage.Local.Events;

namespace SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

/// <summary>
/// 本地文件监视器抽象
/// </summary>
public interface ILocalFileMonitor<TRawData> : IDisposable
    where TRawData : class, IRawData, new()
{
    /// <summary>
    /// 是否正在监视目录中文件的更改。
    /// </summary>
    bool Started { get; }

    /// <summary>
    /// 监视器名称
    /// </summary>
    string Name { get; }

    /// <summary>
    /// 文件夹路径
    /// </summary>
    string MonitoringDirectory { get; }

    /// <summary>
    /// 监视器行为
    /// </summary>
    FileWatcherBehavior Behaviors { get; }

    /// <summary>
    /// 文件过滤器，使用通配符模式（如 *.pos）。
    /// </summary>
    ICollection<string> Filters { get; }

    /// <summary>
    /// 新数据事件
    /// </summary>
    event EventHandler<RawDataEvent<TRawData>>? NewRawData;

    /// <summary>
    /// 监控器异常事件
    /// </summary>
    event EventHandler<WatcherExceptionEvent>? Exception;

    /// <summary>
    /// 开始监控
    /// </summary>
    void Start();

    /// <summary>
    /// 停止监控
    /// </summary>
    void Stop();

    /// <summary>
    /// 附加数据解析器
    /// </summary>
    /// <param name="parser"></param>
    void AttachParser(IRawDataParser<TRawData> parser);
}
