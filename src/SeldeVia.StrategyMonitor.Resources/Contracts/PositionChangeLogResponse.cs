using System;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Represents a position change (log) record returned by the API.
/// </summary>
public sealed record class PositionChangeLogResponse
{
    /// <summary>
    /// The unique identifier of this log record.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// The identifier of the log record that reflects the previous position state.
    /// </summary>
    public required string PreviousLogId { get; init; }

    /// <summary>
    /// The ID of the strategy this log belongs to.
    /// </summary>
    public required int StrategyId { get; init; }

    /// <summary>
    /// The trading symbol (e.g., ES, NQ).
    /// </summary>
    public required string Symbol { get; init; }

    /// <summary>
    /// The open position size before the update.
    /// </summary>
    public required int PreviousPosition { get; init; }

    /// <summary>
    /// The open position size after the update.
    /// </summary>
    public required int CurrentPosition { get; init; }

    /// <summary>
    /// The price at which the position change occurred.
    /// </summary>
    public required decimal Price { get; init; }

    /// <summary>
    /// The timestamp when the position change was detected.
    /// </summary>
    public required DateTime Datetime { get; init; }
}
