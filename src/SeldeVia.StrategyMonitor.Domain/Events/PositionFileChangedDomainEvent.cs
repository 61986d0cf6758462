/*
 * Event describing a changed position file: its name and path, last write time, and required
 * position, symbol, price and date-time values.
 */
namespace SeldeVia.StrategyMonitor.Domain.Events;

public sealed record PositionFileChangedDomainEvent : DomainEvent
{
    public required string FileName { get; init; }

    public required string FilePath { get; init; }

    public required int CurrentPosition { get; init; }

    public required DateTimeOffset LastWroteAt { get; init; }

    public required DateTime DateTime { get; init; }

    public required string Symbol { get; init; }

    public required decimal Price { get; init; }
}
