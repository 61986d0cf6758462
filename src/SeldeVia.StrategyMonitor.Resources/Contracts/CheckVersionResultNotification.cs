namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Version-check response payload.
/// </summary>
public sealed record CheckVersionResultNotification
{
    /// <summary>
    /// Indicates whether the current client version is valid.
    /// </summary>
    public required bool IsValid { get; init; }

    /// <summary>
    /// Server response message.
    /// </summary>
    public required string Message { get; init; }
}
