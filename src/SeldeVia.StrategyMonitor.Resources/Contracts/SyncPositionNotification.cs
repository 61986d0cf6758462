/*
 * Same shape as PositionChangedNotification, but a distinct record type.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record SyncPositionNotification
    {
        public required PositionChangedData Data { get; init; }
    }
}
