/*
 * Close-position variant of SimulatedOrder that adds no members of its own.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public record OpenPositionOrder : SimulatedOrder
{
}
