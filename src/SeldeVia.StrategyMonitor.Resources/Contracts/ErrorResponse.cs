/*
 * Immutable error record with value equality; all five properties are required, so each must be
 * set when an instance is created.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Standard error response.
/// </summary>
public sealed record ErrorResponse
{
    public required string Type { get; init; }
    public required string Title { get; init; }
    public required int Status { get; init; }
    public required string Detail { get; init; }
    public required string TraceId { get; init; }
}
