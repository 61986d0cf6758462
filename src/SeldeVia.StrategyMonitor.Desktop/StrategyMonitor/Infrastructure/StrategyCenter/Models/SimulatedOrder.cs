/*
 * An immutable simulated order whose values are set through init accessors. The constructor makes
 * Symbol empty rather than null, and record equality also compares the runtime type.
 */
using System;

namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public record SimulatedOrder : ISimulatedOrder
{
    public SimulatedOrder()
    {
        Symbol = string.Empty;
    }

    public DateTime Datetime { get; init; }

    public string Symbol { get; init; }

    public double Price { get; init; }

    public int Qty { get; init; }
}
