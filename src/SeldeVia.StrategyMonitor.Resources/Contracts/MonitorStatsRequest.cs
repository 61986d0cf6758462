using System.Diagnostics.CodeAnalysis;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// 監控統計資料請求
/// </summary>
public sealed record MonitorStatsRequest
{
    /// <summary>最後倉位更新時間</summary>
    public required DateTimeOffset LastPositionUpdateTime { get; init; }

    /// <summary>策略總數量</summary>
    public required int TotalStrategyCount { get; init; }

    /// <summary>找不到策略檔案的數量</summary>
    public required int FileNotFoundCount { get; init; }

    /// <summary>已同步的策略數量</summary>
    public required int SyncedCount { get; init; }

    /// <summary>未同步的策略數量</summary>
    public required int UnsyncedCount { get; init; }

    /// <summary>與伺服器倉位不符的策略數量</summary>
    public required int DifferentCount { get; init; }

    /// <summary>是否啟用觸發倉位改變 POST</summary>
    public required bool EnablePostPositionChange { get; init; }

    /// <summary>是否啟用監控資料夾</summary>
    public required bool EnableFolderWatch { get; init; }
}
