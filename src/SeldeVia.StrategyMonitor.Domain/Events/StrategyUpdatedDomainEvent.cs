namespace SeldeVia.StrategyMonitor.Domain.Events;

/// <summary>
/// Raised when a strategy was updated on the server.
/// </summary>
public sealed record StrategyUpdatedDomainEvent : DomainEvent
{
    public required int StrategyId { get; init; }
}
