/*
 * Request bundle pairing one required stats object with a required sequence of strategy detail
 * entries.
 */
using System.Collections.Generic;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

public sealed record UpdateMonitorStatsRequest
{
    public required MonitorStatsRequest Stats { get; init; }

    public required IEnumerable<StrategyDetailsRequest> Details { get; init; }
}
