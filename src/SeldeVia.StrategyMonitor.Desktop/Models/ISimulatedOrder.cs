/*
 * Read-only contract for an order: time, symbol, price, integer quantity.
 */
using System;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public interface ISimulatedOrder
{
	DateTime Datetime { get; }
	string Symbol { get; }
	double Price { get; }
	int Qty { get; }
}
