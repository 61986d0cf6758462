/*
 * Event marking that a named file monitor stopped watching a directory; both values must be set.
 */
namespace SeldeVia.StrategyMonitor.Domain.Events;

public sealed record FileMonitorStoppedDomainEvent : DomainEvent
{
    public required string MonitorName { get; init; }

    public required string MonitoringDirectory { get; init; }
}
