using System.Diagnostics.CodeAnalysis;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// 策略詳細資料請求
/// </summary>
public sealed record StrategyDetailsRequest
{
    /// <summary>策略編號</summary>
    public required int Id { get; init; }

    /// <summary>策略名稱</summary>
    public required string Name { get; init; }

    /// <summary>策略顯示名稱</summary>
    public required string DisplayName { get; init; }

    /// <summary>期貨代號</summary>
    public required string Symbol { get; init; }

    /// <summary>同步狀態</summary>
    public required string SyncStatus { get; init; }

    /// <summary>本機K線時間 (不一定有)</summary>
    public required DateTimeOffset? LocalBarTime { get; init; }

    /// <summary>本機最新價格 (不一定有)</summary>
    public required decimal? LocalPrice { get; init; }

    /// <summary>本機策略倉位</summary>
    public required double? LocalPosition { get; init; }

    /// <summary>本機檔案修改時間 (不一定有)</summary>
    public required DateTimeOffset? LocalFileModifiedAt { get; init; }

    /// <summary>本機同步事件觸發時間 (不一定有)</summary>
    public required DateTimeOffset? LocalSyncEventTriggeredAt { get; init; }

    /// <summary>伺服器倉位變更時間</summary>
    public required DateTimeOffset? ServerPositionChangedAt { get; init; }

    /// <summary>伺服器倉位</summary>
    public required double? ServerPosition { get; init; }

    /// <summary>伺服器最新價格</summary>
    public required decimal? ServerPrice { get; init; }
}
