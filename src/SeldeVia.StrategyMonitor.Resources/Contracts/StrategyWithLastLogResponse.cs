/*
 * Pairs a required strategy with an optional position change that may be null.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record StrategyWithLastLogResponse
{
    public required StrategyResponse Strategy { get; init; }

    public PositionChangeLogResponse? PositionChange { get; init; }
}
