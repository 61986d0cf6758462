/*
 * Immutable record of one position change, with the same fields as PositionChangeLogResponse
 * except that both identifiers are Guids instead of strings.
 */
using System;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record class PositionChangedData
{
    public required Guid Id { get; init; }
    /// <summary>
    /// Points to the log record of the prior position state, so successive changes can be chained.
    /// </summary>
    public required Guid PreviousLogId { get; init; }
    public required int StrategyId { get; init; }
    public required string Symbol { get; init; } = string.Empty;
    public required int PreviousPosition { get; init; }
    public required int CurrentPosition { get; init; }
    public required decimal Price { get; init; }
    public required DateTime Datetime { get; init; }
}
