/*
 * Immutable description of one strategy, covering its identity, its bar and capital setup, and its
 * switches for trading, subscription and upload.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

public sealed record StrategyResponse
{
    /// <summary>
    /// The default! initializers only silence nullable warnings. Reference-type properties stay
    /// null until they are set. Value-type properties start at zero, false or
    /// DateTimeOffset.MinValue.
    /// </summary>
    public int Id { get; init; } = default!;

    public string Name { get; init; } = default!;

    public string DisplayName { get; init; } = default!;

    public string UserAccount { get; init; } = default!;

    public string SymbolRoot { get; init; } = default!;

    public IEnumerable<string> TradingSymbolRoots { get; init; } = default!;

    public string Description { get; init; } = default!;

    public int BarInterval { get; init; } = default!;

    public string BarType { get; init; } = default!;

    public decimal InitialCapital { get; init; } = default!;

    public string Currency { get; init; } = default!;

    public int MaxPosition { get; init; } = default!;

    public DateTimeOffset UpdatedDateTime { get; init; } = default!;

    public bool EnableTrading { get; init; } = default!;

    public bool EnableSubscription { get; init; } = default!;

    public bool EnableUpload { get; init; } = default!;
}
