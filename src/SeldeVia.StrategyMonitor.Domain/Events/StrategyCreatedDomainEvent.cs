namespace SeldeVia.StrategyMonitor.Domain.Events;

/// <summary>
/// Raised when a strategy was created on the server.
/// </summary>
public sealed record StrategyCreatedDomainEvent : DomainEvent
{
    public required int StrategyId { get; init; }
}
