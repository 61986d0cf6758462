/*
 * Open-position variant of SimulatedOrder that adds no members of its own.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public record ClosePositionOrder : SimulatedOrder
{
}
