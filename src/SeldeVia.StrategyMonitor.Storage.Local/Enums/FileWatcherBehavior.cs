namespace SeldeVia.StrategyMonitor.Storage.Local.Enums;

/// <summary>
/// 文件监控器行为
/// </summary>
public enum FileWatcherBehavior
{
    /// <summary>
    /// 默认行为
    /// </summary>
    None = 0,

    /// <summary>
    /// 忽略第一行
    /// </summary>
    IgnoreFirstLine = 1,

    /// <summary>
    /// 记住最后一行
    /// </summary>
    RememberLastLine = 2,

    /// <summary>
    /// 反转读取文件行
    /// </summary>
    ReverseLine = 3
}
