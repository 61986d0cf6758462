/*
 * Carries a statistics snapshot of one time and five strategy counts; `required` makes every
 * property be set in the initializer, and the record compares by value.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record UpdateMonitorStatisticsRequest
{
    public required DateTimeOffset LastPositionUpdateTime { get; init; }
    public required int TotalStrategyCount { get; init; }
    public required int FileNotFoundCount { get; init; }
    public required int SyncedCount { get; init; }
    public required int UnSyncedCount { get; init; }
    public required int DifferentCount { get; init; }
}
