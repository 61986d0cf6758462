/*
 * Four time units from seconds to days; Seconds is first, so it is the default value.
 */
namespace StrategyMonitor.Infrastructure.StrategyCenter.Models;

public enum Resolution
{
    Seconds,
    Minutes,
    Hours,
    Days
}
