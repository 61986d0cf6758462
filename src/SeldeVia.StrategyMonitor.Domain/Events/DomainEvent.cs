/*
 * Abstract base record for domain events that stamps each instance with its UTC creation time.
 */
using SeldeVia.SharedKernel;

namespace SeldeVia.StrategyMonitor.Domain.Events;

public abstract record DomainEvent : IDomainEvent
{
    /// <summary>
    /// Uses UTC rather than local time, so events raised on machines in different time zones
    /// compare and order consistently.
    /// </summary>
    public DateTimeOffset OccurredTime { get; } = DateTimeOffset.UtcNow;
}
