using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Resources;

/// <summary>
/// SignalR Hub 介面
/// </summary>
public partial interface ISignalRService
{
    /// <summary>
    /// 是否已連線
    /// </summary>
    public bool IsConnected { get; }

    /// <summary>
    /// 建立連線
    /// </summary>
    Task<Result> EstablishConnectionAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// 比較版本號
    /// </summary>
    Task<Result> CheckVersionAsync(Version version, CancellationToken cancellationToken = default);

    /// <summary>
    /// 中斷連線
    /// </summary>
    Task<Result> DisconnectAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// 更改倉位
    /// </summary>
    Task<Result> ChangePositionAsync(ChangePositionRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 更新監控統計資訊
    /// </summary>
    Task<Result> UpdateMonitorStatsAsync(UpdateMonitorStatsRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 健康檢查 (回報最近一次部位檔案寫入時間)
    /// </summary>
    Task<Result> HealthCheckAsync(DateTimeOffset lastWriteTime, CancellationToken cancellationToken = default);
}
