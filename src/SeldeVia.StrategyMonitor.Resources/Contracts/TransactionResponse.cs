/*
 * Immutable transaction record; every member except OrderId is required, so an initializer that
 * omits one does not compile.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record TransactionResponse
{
    public required int Id { get; init; }

    public required int StrategyId { get; init; }

    /// <summary>
    /// Not required, so it stays 0 when omitted.
    /// </summary>
    public int OrderId { get; init; }

    public required string Symbol { get; init; }

    public required double Price { get; init; }

    public required double Commission { get; init; }

    public required double Tax { get; init; }

    public required DateTime Datetime { get; init; }

    public required double Qty { get; init; }

    public required string Bs { get; init; }

    public required string PositionType { get; init; }
}
