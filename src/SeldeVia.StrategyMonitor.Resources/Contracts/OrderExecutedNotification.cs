namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Execution notification payload for internal order events.
/// </summary>
public sealed record OrderExecutedNotification
{
    /// <summary>
    /// Execution notification data.
    /// </summary>
    public required ExecutionNotification Data { get; init; }
}
