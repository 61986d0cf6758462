namespace SeldeVia.StrategyMonitor.Domain.Events;

/// <summary>
/// One execution row of an execution file after a write; StrategyName names the strategy that traded.
/// </summary>
public sealed record ExecutionFileChangedDomainEvent : DomainEvent
{
    public required string FileName { get; init; }

    public required string FilePath { get; init; }

    public required DateTimeOffset LastWroteAt { get; init; }

    public required DateTime DateTime { get; init; }

    public required string Symbol { get; init; }

    public required string TradeType { get; init; }

    public required decimal Quantity { get; init; }

    public required decimal Price { get; init; }

    public required string StrategyName { get; init; }
}
