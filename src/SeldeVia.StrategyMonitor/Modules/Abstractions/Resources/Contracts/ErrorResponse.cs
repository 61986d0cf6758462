/*
 * Immutable error payload in which the status, the title and the detail may each be missing.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

public sealed record ErrorResponse
{
    public int? Status { get; init; }

    public string? Title { get; init; }

    public string? Detail { get; init; }
}
