/*
 * Holds the fields for creating a strategy as an immutable record with value equality; every
 * property is required, so an object initializer must set all nine or compilation fails.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Request for creating a new strategy.
/// </summary>
public sealed record CreateStrategyRequest
{
    public required string Name { get; init; }
    public required string DisplayName { get; init; }
    public required string SymbolRoot { get; init; }
    public required string Description { get; init; }
    public required int BarInterval { get; init; }
    public required string BarType { get; init; }
    /// <summary>
    /// Decimal keeps base-ten money amounts exact, unlike the double prices used elsewhere.
    /// </summary>
    public required decimal InitialCapital { get; init; }
    public required int MaxPosition { get; init; }
    public required string Currency { get; init; }
}
