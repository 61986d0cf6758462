/*
 * Maintains a single SignalR hub connection to the strategy center and relays what happens on it
 * to the rest of the app as IMessenger messages. EstablishConnectionAsync disposes any previous
 * connection, then builds a new one from the stored server URL and the current user's access
 * token. It registers the lifetime events and the notification handlers before starting the
 * connection. The _connection field is the shared state: the Closed handler clears it once
 * automatic reconnect gives up, and the four invoke methods refuse to call the server unless it is
 * set and Connected. DisconnectAsync stops the connection, which leads to that same Closed
 * cleanup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using static SeldeVia.SharedKernel.Monads.Result;

#pragma warning disable S2325
#pragma warning disable S1118

namespace SeldeVia.StrategyMonitor.Resources;

#region ISignalRService
/// <summary>
/// SignalR Service
/// </summary>
internal sealed partial class SignalRService(
    ILogger<SignalRService> _logger,
    IUserSettingsStorageManager _userSettings,
    ICurrentUser _currentUser,
    IMessenger _messenger)
    : ObservableObject, ISignalRService
{
    /// <summary>
    /// Null before the first connect and after Closed clears it; each EstablishConnectionAsync call
    /// disposes and replaces it.
    /// </summary>
    private HubConnection? _connection;

    /// <summary>
    /// Hub method names sent with InvokeAsync. nameof makes each value equal to its member name,
    /// and that name has to match the server's method name.
    /// </summary>
    private static class MethodNames
    {
        internal const string ChangePosition = nameof(ChangePosition);
        internal const string CheckVersion = nameof(CheckVersion);
        internal const string HealthCheck = nameof(HealthCheck);
        internal const string UpdateMonitorStats = nameof(UpdateMonitorStats);
    }

    /// <summary>
    /// Names of the server-to-client messages that the connection listens for.
    /// </summary>
    private static class Notifications
    {
        internal const string Heartbeat = nameof(Heartbeat);
        internal const string OrderExecuted = nameof(OrderExecuted);
        internal const string PositionChanged = nameof(PositionChanged);
        internal const string SyncPosition = nameof(SyncPosition);
        internal const string Error = nameof(Error);
        internal const string Terminate = nameof(Terminate);
        /// <summary>
        /// Its value is 'ChangePositionResponse', so the reply is handled separately from the
        /// ChangePosition method name used for invoking.
        /// </summary>
        internal const string ChangePosition = $"{nameof(ChangePosition)}Response";
        internal const string CheckVersionReceived = nameof(CheckVersionReceived);
    }

    /// <summary>
    /// Only the Connected state counts; Connecting, Reconnecting and Disconnected all read as not
    /// connected.
    /// </summary>
    public bool IsConnected => _connection != null && _connection.State == HubConnectionState.Connected;
    
    /// <summary>
    /// <para>Establish connection to server</para>
    /// </summary>
    /// <remarks>
    /// See <a href="https://learn.microsoft.com/en-us/aspnet/core/signalr/configuration?view=aspnetcore-8.0&amp;tabs=dotnet#configure-additional-options">Microsoft Learn</a>
    /// </remarks>
    public async Task<Result> EstablishConnectionAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Establishing connection to SignalR server ...");

        try
        {
            // A new connection instance is built on each call, so handlers never pile up on a
            // reused one. If disposal throws, the method returns before building anything, and the
            // field still holds the old connection.
            if (_connection != null)
            {
                await _connection.DisposeAsync();
                _connection = null;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to dispose existing connection");
            return Failure(Error.Unexpected(ex.Message));
        }
        
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        // TrimEnd removes every trailing '/', so '…/center/' and '…/center//' both become
        // '…/center/ws?hostName=' followed by this machine's DNS host name.
        var url = settings.StrategyCenterUrl.TrimEnd('/') + "/ws?hostName=" + Dns.GetHostName();

        // Logs only whether a token is present, never the token itself.
        _logger.LogInformation("Building connection to SignalR server, Url: {Url}, AccessTokenPresent: {AccessTokenPresent}",
            url,
            !string.IsNullOrWhiteSpace(_currentUser.Current?.AccessToken));

        // The block above leaves _connection null, so a fresh connection is built here.
        if (_connection == null)
        {
            try
            {
                _connection = new HubConnectionBuilder()
                    .WithUrl(url,
                        options =>
                        {
                            // The token is read each time the client asks for it rather than
                            // captured now. A token later replaced on _currentUser is therefore
                            // used by later reconnects.
                            options.AccessTokenProvider =
                                () => Task.FromResult(_currentUser.Current?.AccessToken);
                        })
                    .WithAutomaticReconnect(new RetryPolicy())
                    .Build();
            }
            catch (UriFormatException)
            {
                // The URL is parsed here, when the connection is built.
                _logger.LogError("Failed to connect to SignalR server. Invalid server url: {Url}", url);
                return Result.Failure(Error.Invalid("Invalid server url"));
            }
        }

        // The Closed handler uses this local copy, so it disposes and compares against this
        // connection even after the field holds another one.
        var connection = _connection;

        // See:
        // https://learn.microsoft.com/en-us/aspnet/core/signalr/dotnet-client?view=aspnetcore-8.0&tabs=visual-studio#handle-connection-lifetime-events
        _connection.Reconnecting += exception =>
        {
            _logger.LogWarning(exception, "Reconnecting to SignalR server");
            // Tells listeners the link is down while the client retries under RetryPolicy.
            _messenger.Send(new Contracts.SignalRReconnectingNotification());
            return Task.CompletedTask;
        };

        _connection.Reconnected += (_) =>
        {
            _logger.LogInformation("Reconnected to SignalR server");
            _messenger.Send(new Contracts.SignalRReconnectedNotification());

            return Task.CompletedTask;
        };

        // Raised only after automatic reconnect has given up or the connection was stopped, so the
        // connection is disposed and cleared here and a new EstablishConnectionAsync call is
        // needed. It runs later on the thread pool, when a newer connection may have replaced this
        // one: that one is left alone.
        _connection.Closed += async exception =>
        {
            _logger.LogError(exception, "SignalR connection closed");

            // Dispose this connection since automatic reconnect is over.
            await connection.DisposeAsync();
            // The atomic compare swaps in null only while the field still holds this connection,
            // and the disconnect message is sent only in that case.
            if (Interlocked.CompareExchange(ref _connection, null, connection) == connection)
            {
                _messenger.Send(new Contracts.SignalRDisconnectedNotification());
            }
        };

        // Handlers are registered before StartAsync, so messages that arrive right after the start
        // have a handler. The int payload of a heartbeat is ignored.
        _connection.On<int>(
            Notifications.Heartbeat,
            (_) =>
            {
                _logger.LogDebug("Heartbeat received");
                _messenger.Send(new Contracts.HeartbeatNotification());
            });

        // SignalR deserializes these typed notifications into the Contracts types, and each one is
        // forwarded unchanged as a message.
        _connection.On<Contracts.OrderExecutedNotification>(
            Notifications.OrderExecuted,
            (notification) =>
            {
                _logger.LogInformation("OrderExecuted received: {Notification}", notification);
                _messenger.Send(notification);
            });

        _connection.On<Contracts.PositionChangedNotification>(
            Notifications.PositionChanged,
            (notification) =>
            {
                _logger.LogInformation("PositionChanged received: {Notification}", notification);
                _messenger.Send(notification);
            });

        _connection.On<Contracts.SyncPositionNotification>(
            Notifications.SyncPosition,
            (notification) =>
            {
                _logger.LogInformation("SyncPosition received: {Notification}", notification);
                _messenger.Send(notification);
            });

        _connection.On<Contracts.SignalRErrorNotification>(
            Notifications.Error,
            (notification) =>
            {
                _logger.LogInformation("Error received: {Notification}", notification);
                _messenger.Send(notification);
            });

        // Terminate carries no arguments. It only produces a message and does not stop the
        // connection here.
        _connection.On(
            Notifications.Terminate,
            () =>
            {
                _logger.LogInformation("Terminate received");
                _messenger.Send(new Contracts.SignalRConnectionTerminatedNotification());
            });

        _connection.On<Contracts.ChangePositionSuccessNotification>(
            Notifications.ChangePosition,
            (notification) =>
            {
                _logger.LogInformation("ChangePosition received: {Notification}", notification);
                _messenger.Send(notification);
            });

        // The two arguments, in order, become IsValid and Message of a single message.
        _connection.On<bool, string>(
            Notifications.CheckVersionReceived,
            (isValid, message) =>
            {
                _logger.LogInformation("CheckVersionReceived received: {IsValid}, {Message}", isValid, message);

                _messenger.Send(new Contracts.CheckVersionResultNotification
                {
                    IsValid = isValid,
                    Message = message
                });                
            });

        try
        {
            // If the start fails, _connection keeps this unstarted connection with its handlers.
            // IsConnected then stays false, and the next EstablishConnectionAsync call disposes
            // it.
            await _connection.StartAsync(cancellationToken);

            _logger.LogInformation("Connection to SignalR server established");
            // Sent only after a successful start; an automatic reconnect sends
            // SignalRReconnectedNotification instead.
            _messenger.Send(new Contracts.SignalRConnectedNotification());

            return Result.Success;
        }
        catch (UriFormatException)
        {
            _logger.LogError("Failed to connect to SignalR server. Invalid server url: {Url}", url);
            return Result.Failure(Error.Invalid("Invalid server url"));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to connect to SignalR server");
            // Any other start failure, such as an unreachable server or cancellation, returns its
            // message as an Unexpected error.
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    /// <summary>
    /// Only a null field is refused; a connection that is already stopped or still reconnecting is
    /// still passed to StopAsync. A successful stop raises Closed, whose handler disposes the
    /// connection and clears the field.
    /// </summary>
    public async Task<Result> DisconnectAsync(CancellationToken cancellationToken = default)
    {
        if (_connection == null)
        {
            return Result.Failure(Error.Invalid("Failed to disconnect from SignalR server. Connection is not established"));
        }

        try 
        {
            _logger.LogInformation("Disconnecting from SignalR server ...");
            await _connection.StopAsync(cancellationToken);

            return Result.Success;
        }
        catch (Exception)
        {
            // The exception is neither logged nor returned, only this fixed message.
            return Result.Failure(Error.Unexpected("Failed to disconnect from SignalR server"));
        }        
    }

    /// <summary>
    /// Like the other invoke methods, this one checks the state first and returns Invalid rather
    /// than throwing. A connection that is Reconnecting is refused too.
    /// </summary>
    public async Task<Result> UpdateMonitorStatsAsync(Contracts.UpdateMonitorStatsRequest request, CancellationToken cancellationToken = default)
    {
        if (_connection == null || _connection.State != HubConnectionState.Connected)
        {
            return Result.Failure(Error.Invalid("SignalR connection is not active"));
        }        

        try
        {
            // InvokeAsync waits for the server method to complete. An exception thrown by the hub
            // method therefore arrives here and becomes an Unexpected error.
            await _connection.InvokeAsync(MethodNames.UpdateMonitorStats, request, cancellationToken);
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to update monitor stats");
            return Result.Failure(Error.Unexpected(ex.Message));
        }

    }

    public async Task<Result> HealthCheckAsync(DateTimeOffset lastWriteTime, CancellationToken cancellationToken = default)
    {
        if (_connection == null || _connection.State != HubConnectionState.Connected)
        {
            return Result.Failure(Error.Invalid("SignalR connection is not active"));
        }

        try
        {
            // Reports the write time of the most recently updated position file to the server.
            await _connection.InvokeAsync(MethodNames.HealthCheck, lastWriteTime, cancellationToken);
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send health check");
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    public async Task<Result> ChangePositionAsync(Contracts.ChangePositionRequest request, CancellationToken cancellationToken = default)
    {
        if (_connection == null || _connection.State != HubConnectionState.Connected)
        {
            return Result.Failure(Error.Invalid("SignalR connection is not active"));
        }

        try
        {
            await _connection.InvokeAsync(MethodNames.ChangePosition, request, cancellationToken);
            // Logged only after the server has completed the call; the confirmation itself arrives
            // through the ChangePositionResponse handler.
            _logger.LogInformation("ChangePositionAsync. Request: {Request}", request);
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to change position");
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    public async Task<Result> CheckVersionAsync(Version version, CancellationToken cancellationToken = default)
    {
        if (_connection == null || _connection.State != HubConnectionState.Connected)
        {
            return Result.Failure(Error.Invalid("SignalR connection is not active"));
        }

        try
        {
            // Sends only Major.Minor.Build: new Version(1, 4, 7, 9) goes out as '1.4.7', and a
            // two-part Version(1, 2), whose Build is -1, as '1.2.-1'. The server's verdict comes
            // back through the CheckVersionReceived handler.
            await _connection.InvokeAsync(MethodNames.CheckVersion, $"{version.Major}.{version.Minor}.{version.Build}", cancellationToken);
            _logger.LogInformation("CheckVersionAsync. Version: {Version}", version);
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to check version");
            return Result.Failure(Error.Unexpected(ex.Message));
        }        
    }
}
#endregion
