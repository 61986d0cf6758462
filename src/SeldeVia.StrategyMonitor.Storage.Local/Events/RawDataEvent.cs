using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local.Events;

/// <summary>
/// 檔案事件
/// </summary>
/// <typeparam name="TRawData">原始資料型別</typeparam>
public sealed record RawDataEvent<TRawData>
    where TRawData : class, IRawData, new()
{
    /// <summary>
    /// 檔案路徑
    /// </summary>
    public required string Path { get; init; } = string.Empty;

    /// <summary>
    /// 原始資料內容
    /// </summary>
    public required IEnumerable<TRawData> RawData { get; init; }

    /// <summary>
    /// 最後寫入時間
    /// </summary>
    public required DateTime LastWriteTime { get; init; }
}
