namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Instrument response model.
/// </summary>
public sealed record InstrumentResponse
{
    /// <summary>
    /// Root symbol representing the underlying asset.
    /// </summary>
    public required string SymbolRoot { get; init; }
}
