namespace SeldeVia.StrategyMonitor.Storage.Local.Enums;

/// <summary>
/// 文件监控器触发模式
/// </summary>
public enum FileWatcherTriggerMode
{
    /// <summary>
    /// 时间触发
    /// </summary>
    Time,

    /// <summary>
    /// 事件触发
    /// </summary>
    Event
}
