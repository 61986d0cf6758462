/*
 * Immutable value-equality record of a simulated order: time, symbol, price and quantity, set only
 * at initialization.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public record SimulatedOrder : ISimulatedOrder
{
    public DateTime Datetime { get; init; }

    public string Symbol { get; init; } = string.Empty;

    public double Price { get; init; }

    public int Qty { get; init; }
}
