namespace SeldeVia.StrategyMonitor.Storage.Local.Events;

/// <summary>
/// 於監視器例外時
/// </summary>
/// <param name="Exception">例外</param>
/// <param name="Path">路徑</param>
/// <param name="Line">行</param>
public sealed record WatcherExceptionEvent(Exception Exception, string Path, string Line);
