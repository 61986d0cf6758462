/*
 * An order that opens a position; it has no members of its own and is told apart only by its type.
 */
namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public record OpenPositionOrder : SimulatedOrder
{
}
