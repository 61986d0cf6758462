namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Request contract for creating an internal order via monitoring API.
/// </summary>
public sealed record CreateInternalOrderRequest
{
    public required DateTime Datetime { get; init; }
    public required string Symbol { get; init; }
    /// <summary>
    /// Price is a double, while strategy capital is decimal, so values may differ slightly when
    /// mapped.
    /// </summary>
    public required double Price { get; init; }
    public required int Qty { get; init; }
}
