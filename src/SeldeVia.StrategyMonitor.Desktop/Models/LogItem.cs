/*
 * Log entry for display whose timestamp is the local time at construction, with a log type and
 * message text.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

/// <summary>
/// 顯示於使用者介面的Log項目
/// </summary>
public sealed class LogItem
{
    public DateTime DateTime { get; set; }

    /// <summary>
    /// 紀錄類型
    /// </summary>
    public LogType Type { get; set; }

    /// <summary>
    /// 紀錄內容
    /// </summary>
    public string Message { get; set; } = string.Empty;

    public LogItem(LogType type, string message)
    {
        // Local time, not UTC, so entries match the user's clock.
        DateTime = DateTime.Now;
        Type = type;
        Message = message;
    }
}
