/*
 * A read-only view of a simulated order: its time, symbol, price and quantity.
 */
using System;

namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public interface ISimulatedOrder
{
    public DateTime Datetime { get; }

    public string Symbol { get; }

    public double Price { get; }

    public int Qty { get; }
}
