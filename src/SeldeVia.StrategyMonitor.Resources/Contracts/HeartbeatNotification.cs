namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Heartbeat payload.
/// </summary>
public sealed record HeartbeatNotification
{
}
