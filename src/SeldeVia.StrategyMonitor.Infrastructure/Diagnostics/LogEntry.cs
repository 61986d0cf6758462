using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;

/// <summary>
/// 一筆 log 紀錄,供策略頁的 log 檢視顯示。
/// </summary>
public sealed record LogEntry(
    DateTimeOffset Timestamp,
    LogLevel Level,
    string Category,
    string Message,
    Exception? Exception = null);

/// <summary>
/// 每寫一筆 log 即經由 Messenger 送出。
/// </summary>
public sealed class LogEntryMessage(LogEntry entry) : ValueChangedMessage<LogEntry>(entry);
