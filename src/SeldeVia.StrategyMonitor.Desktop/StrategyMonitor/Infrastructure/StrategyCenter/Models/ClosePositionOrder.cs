/*
 * An order that closes a position; it has no members of its own and is told apart only by its
 * type.
 */
using StrategyMonitor.Infrastructure.StrategyCenter.Models;

namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public record ClosePositionOrder : SimulatedOrder
{
}
