/*
 * Drives the SignalR client against the server app's hub and waits on the shared messenger for
 * each push the client forwards. The base class saves the user name and server address at startup,
 * and a test signs in and then connects through ConnectAsync. Each wait is registered with Next
 * before the call that causes it, so a fast push is not missed; a wait fails after ten seconds.
 * Failures come back as Result errors of a given type: Invalid for a bad address or a closed
 * connection, Unexpected when no user is signed in.
 */
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Resources.Tests;

/// <summary>
/// The SignalR client's jobs against the stand-in's hub; every push is observed on the messenger.
/// </summary>
public sealed class SignalRServiceTests : StandInTests
{
    [Fact]
    public async Task Connects_with_the_signed_in_users_token_and_forwards_heartbeats()
    {
        // Sign-in comes first because the connection uses that user's token.
        await SignInAsync();
        // Registered before connecting so that the first heartbeat is caught; the server is
        // started with a 0.2-second heartbeat.
        var heartbeat = Next<HeartbeatNotification>();

        var hub = await ConnectAsync();

        Assert.True(hub.IsConnected);
        await heartbeat;

        // Connecting again replaces the connection; closing the old one leaves the new one running.
        await ConnectAsync();
        // Gives the replaced connection time to close before checking that the new one is still
        // connected and still delivers heartbeats.
        await Task.Delay(500);
        Assert.True(hub.IsConnected);
        await Next<HeartbeatNotification>();
    }

    [Fact]
    public async Task A_saved_server_address_without_its_scheme_fails_as_invalid()
    {
        await SignInAsync();
        Services.GetRequiredService<IUserSettingsStorageManager>()
            .Write(new UserSettings { Username = "tester", StrategyCenterUrl = Url["http://".Length..] });
        var hub = Services.GetRequiredService<ISignalRService>();

        var result = await hub.EstablishConnectionAsync();

        Assert.Equal(ErrorType.Invalid, result.Error.Type);
        Assert.False(hub.IsConnected);
    }

    [Fact]
    public async Task Without_a_signed_in_user_the_hub_refuses_the_connection()
    {
        // There is no SignInAsync here, so the attempt has no user token and must fail as
        // Unexpected.
        var hub = Services.GetRequiredService<ISignalRService>();

        var result = await hub.EstablishConnectionAsync();

        Assert.Equal(ErrorType.Unexpected, result.Error.Type);
        Assert.False(hub.IsConnected);
    }

    [Fact]
    public async Task ChangePosition_is_answered_and_the_change_is_pushed()
    {
        var strategy = await CreateStrategyAsync(await SignInAsync(), "Breakout");
        var hub = await ConnectAsync();
        // Both waits are set before sending: one for the success reply and one for the position
        // push.
        var answer = Next<ChangePositionSuccessNotification>();
        var changed = Next<PositionChangedNotification>();
        var request = ChangeTo(strategy, 2);

        var sent = await hub.ChangePositionAsync(request);

        Assert.True(sent.IsSuccess);
        var response = await answer;
        Assert.Equal((request.RequestId, true), (response.RequestId, response.Success));
        var data = (await changed).Data;
        // The push must go from 0 to 2 at 21000 for TXF, the values ChangeTo sends.
        Assert.Equal((strategy.Id, "TXF", 0, 2, 21000m), (data.StrategyId, data.Symbol, data.PreviousPosition, data.CurrentPosition, data.Price));
    }

    [Fact]
    public async Task Position_changes_are_listed_as_logs_newest_first()
    {
        var resources = await SignInAsync();
        var strategy = await CreateStrategyAsync(resources, "Breakout");
        var hub = await ConnectAsync();
        // Moves the position to 1 and then to -1, awaiting each push so that the second change
        // follows the first.
        foreach (var position in new[] { 1, -1 })
        {
            var changed = Next<PositionChangedNotification>();
            await hub.ChangePositionAsync(ChangeTo(strategy, position));
            await changed;
        }

        var logs = (await resources.ListPositionChangeLogsAsync(strategy.Id)).Value.Data.ToList();
        var last = Assert.Single((await resources.ListStrategiesByUserAsync("tester")).Value).PositionChange;

        // Logs come newest first: (1,-1) then (0,1). The newer log points at the older through
        // PreviousLogId, and the strategy row's last change is the newest log.
        Assert.Equal([(1, -1), (0, 1)], logs.Select(log => (log.PreviousPosition, log.CurrentPosition)));
        Assert.Equal(logs[1].Id, logs[0].PreviousLogId);
        Assert.Equal(logs[0].Id, last!.Id);
    }

    [Fact]
    public async Task A_placed_order_is_pushed_as_executed()
    {
        var resources = await SignInAsync();
        var strategy = await CreateStrategyAsync(resources, "Breakout");
        await ConnectAsync();
        // Registered after connecting and before the order is placed.
        var executed = Next<OrderExecutedNotification>();

        var placed = await resources.PlaceOrderAsync(strategy.Id, new PlaceOrderRequest
        {
            Symbol = "TXF", Price = 21000m, Quantity = 2, TradeType = "B", PositionType = "A", OrderType = "Market", TimeInForce = "IOC",
        });

        var order = placed.Value;
        Assert.Equal((strategy.Id, "TXF", 2m, "B"), (order.StrategyId, order.Symbol, order.Quantity, order.TradeType));
        var execution = (await executed).Data;
        // Quantity is a decimal on the order but an int on the push, and the internal order id is
        // cast to int to compare with order.Id.
        Assert.Equal((order.Id, 2, "B", "Breakout"), ((int)execution.InternalOrderId, execution.Qty, execution.Bs, execution.StrategyName));
    }

    [Fact]
    public async Task An_old_version_is_reported_invalid()
    {
        await SignInAsync();
        var hub = await ConnectAsync();
        var checkedVersion = Next<CheckVersionResultNotification>();

        // Sending succeeds, but 0.9.0 must be reported invalid, with the version named in the
        // message.
        var sent = await hub.CheckVersionAsync(new Version(0, 9, 0));

        Assert.True(sent.IsSuccess);
        var result = await checkedVersion;
        Assert.False(result.IsValid);
        Assert.Contains("0.9.0", result.Message);
    }

    [Fact]
    public async Task Health_check_and_monitor_stats_are_accepted()
    {
        await SignInAsync();
        var hub = await ConnectAsync();

        var health = await hub.HealthCheckAsync(DateTimeOffset.Now.AddMinutes(-1));
        var stats = await hub.UpdateMonitorStatsAsync(new UpdateMonitorStatsRequest
        {
            Stats = new()
            {
                LastPositionUpdateTime = DateTimeOffset.Now, TotalStrategyCount = 1, FileNotFoundCount = 0, SyncedCount = 1,
                UnsyncedCount = 0, DifferentCount = 0, EnablePostPositionChange = true, EnableFolderWatch = true,
            },
            Details = [],
        });

        // On failure, the error message becomes the assertion text.
        Assert.True(health.IsSuccess, health.IsFailure ? health.Error.Message : null);
        Assert.True(stats.IsSuccess, stats.IsFailure ? stats.Error.Message : null);
    }

    [Fact]
    public async Task Disconnect_closes_the_connection_and_tells_the_messenger()
    {
        await SignInAsync();
        var hub = await ConnectAsync();
        var disconnected = Next<SignalRDisconnectedNotification>();

        var result = await hub.DisconnectAsync();

        Assert.True(result.IsSuccess);
        await disconnected;
        Assert.False(hub.IsConnected);
        // A second disconnect, with nothing open, fails as Invalid.
        Assert.Equal(ErrorType.Invalid, (await hub.DisconnectAsync()).Error.Type);
    }

    public enum Call { ChangePosition, CheckVersion, HealthCheck, UpdateMonitorStats }

    [Theory]
    [InlineData(Call.ChangePosition)]
    [InlineData(Call.CheckVersion)]
    [InlineData(Call.HealthCheck)]
    [InlineData(Call.UpdateMonitorStats)]
    public async Task Calls_on_a_closed_connection_fail_as_invalid(Call call)
    {
        var strategy = await CreateStrategyAsync(await SignInAsync(), "Breakout");
        var hub = await ConnectAsync();
        var disconnected = Next<SignalRDisconnectedNotification>();
        await hub.DisconnectAsync();
        await disconnected;

        // Every call must fail as Invalid once disconnected. UpdateMonitorStats is given null and
        // must still return that failure rather than throw.
        Result result = call switch
        {
            Call.ChangePosition => await hub.ChangePositionAsync(ChangeTo(strategy, 1)),
            Call.CheckVersion => await hub.CheckVersionAsync(new Version(1, 0, 0)),
            Call.HealthCheck => await hub.HealthCheckAsync(DateTimeOffset.Now),
            _ => await hub.UpdateMonitorStatsAsync(null!),
        };

        Assert.Equal(ErrorType.Invalid, result.Error.Type);
    }
}
