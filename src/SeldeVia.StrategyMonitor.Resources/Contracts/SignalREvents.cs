using SeldeVia.StrategyMonitor.Domain.Events;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// Raised when the SignalR client has connected to the server.
/// </summary>
public sealed record class SignalRConnectedNotification : DomainEvent;

/// <summary>
/// Raised when the SignalR client has disconnected from the server.
/// </summary>
public sealed record class SignalRDisconnectedNotification;

/// <summary>
/// Raised when the SignalR client is reconnecting to the server.
/// </summary>
public sealed record class SignalReconnectingNotification;

/// <summary>
/// Raised when the SignalR client has an error.
/// </summary>
public sealed record class SignalRErrorNotification
{
    /// <summary>
    /// Gets the error data.
    /// </summary>
    public required string Data { get; init; }

    /// <summary>
    /// Gets the severity of the error.
    /// </summary>
    public required int Severity { get; init; }
}

/// <summary>
/// Raised when SignalR has reconnected to the server.
/// </summary>
public sealed record class SignalRReconnectedNotification;

/// <summary>
/// Raised when SignalR is reconnecting.
/// </summary>
public sealed record class SignalRReconnectingNotification;

/// <summary>
/// Raised when the SignalR connection is terminated.
/// </summary>
public sealed record class SignalRConnectionTerminatedNotification : DomainEvent;
