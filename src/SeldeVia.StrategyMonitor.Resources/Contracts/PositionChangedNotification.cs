/*
 * Notification carrying position data in its required Data property.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record PositionChangedNotification
    {
        public required PositionChangedData Data { get; init; }
    }
}
