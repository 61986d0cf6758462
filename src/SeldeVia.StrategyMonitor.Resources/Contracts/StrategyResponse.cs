/*
 * Immutable strategy description whose properties can be set only during initialization. Every
 * property has a default, so an instance built without initializers carries empty strings, zeros,
 * false flags and an empty symbol-root list rather than nulls.
 */
using System.Collections.Generic;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record StrategyResponse
{
    public int Id { get; init; } = 0;

    // Strategy properties
    public string Name { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string UserAccount { get; init; } = string.Empty;

    public string SymbolRoot { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to an empty collection, not null, so callers can enumerate it without a null check.
    /// </summary>
    public IEnumerable<string> TradingSymbolRoots { get; init; } = [];


    public string Description {get; init;} = string.Empty;

    public int BarInterval { get; init;} = 0;

    public string BarType { get; init; } = string.Empty;

    public decimal InitialCapital { get; init; } = 0;

    public string Currency { get; init; } = string.Empty;

    public int MaxPosition { get; init; } = 0;

    /// <summary>
    /// An unset time stays at DateTimeOffset.MinValue, which sorts before any real timestamp.
    /// </summary>
    public DateTimeOffset UpdatedDateTime { get; init; } = DateTimeOffset.MinValue;

    public bool EnableTrading { get; init; } = false;

    public bool EnableSubscription { get; init; } = false;

    public bool EnableUpload { get; init; } = false;
}
