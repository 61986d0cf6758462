// Stand-in for the Strategy Center server: the SignalR hub at /ws that the Strategy Monitor
// connects to, and the periodic Heartbeat it pushes to every connection.
using Microsoft.AspNetCore.SignalR;

namespace StrategyCenter;

public sealed record ChangePositionData(DateTimeOffset Datetime, DateTimeOffset LastFileWriteTime, decimal Price,
    int StrategyId, string Symbol, int TargetPosition);

public sealed record ChangePositionBody(string RequestId, ChangePositionData Data);

public sealed record MonitorStats(DateTimeOffset LastPositionUpdateTime, int TotalStrategyCount, int FileNotFoundCount,
    int SyncedCount, int UnsyncedCount, int DifferentCount, bool EnablePostPositionChange, bool EnableFolderWatch);

public sealed record MonitorStatsBody(MonitorStats? Stats, List<System.Text.Json.JsonElement>? Details);

public sealed class StrategyHub(Store store, IConfiguration configuration) : Hub
{
    private string Account => Context.User!.Identity!.Name!;

    /// <summary>Each connection joins its account's group, so pushes reach every monitor of that account.</summary>
    public override async Task OnConnectedAsync()
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, Account);
        var hostName = Context.GetHttpContext()?.Request.Query["hostName"].ToString() ?? "";
        lock (store.Gate)
        {
            store.Monitors[Context.ConnectionId] = new MonitorState(Account, hostName);
        }
        await base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        lock (store.Gate)
        {
            store.Monitors.Remove(Context.ConnectionId);
        }
        return base.OnDisconnectedAsync(exception);
    }

    /// <summary>
    /// Logs the new position of one of the caller's strategies (its time in UTC), answers the caller with
    /// ChangePositionResponse and pushes PositionChanged to the account; a strategy that is not
    /// the caller's or a target beyond its MaxPosition is refused in the answer.
    /// </summary>
    public async Task ChangePosition(ChangePositionBody request)
    {
        string? error = null;
        PositionLog? log = null;
        lock (store.Gate)
        {
            var strategy = store.FindStrategy(request.Data.StrategyId, Account);
            if (strategy is null)
            {
                error = $"Strategy {request.Data.StrategyId} does not exist.";
            }
            else if (Math.Abs(request.Data.TargetPosition) > strategy.MaxPosition)
            {
                error = $"Target position {request.Data.TargetPosition} exceeds the maximum position {strategy.MaxPosition}.";
            }
            else
            {
                var last = store.PositionLogs.LastOrDefault(l => l.StrategyId == strategy.Id);
                log = new PositionLog(Guid.NewGuid(), last?.Id ?? Guid.Empty, strategy.Id, request.Data.Symbol,
                    last?.CurrentPosition ?? 0, request.Data.TargetPosition, request.Data.Price, request.Data.Datetime.UtcDateTime);
                store.PositionLogs.Add(log);
            }
        }
        await Clients.Caller.SendAsync("ChangePositionResponse", new { requestId = request.RequestId, success = error is null, errorMessage = error ?? "" });
        if (log is not null)
        {
            await Clients.Group(Account).SendAsync("PositionChanged", new { data = log });
        }
    }

    /// <summary>Answers with CheckVersionReceived(isValid, message) against the MinimumVersion setting.</summary>
    public async Task CheckVersion(string version)
    {
        var minimum = Version.Parse(configuration["MinimumVersion"] ?? "0.0.0");
        var valid = Version.TryParse(version, out var parsed) && parsed >= minimum;
        var message = valid
            ? $"Version {version} is supported."
            : $"Version {version} is below the minimum version {minimum}; please update.";
        await Clients.Caller.SendAsync("CheckVersionReceived", valid, message);
    }

    /// <summary>Records the monitor's last position-file write time.</summary>
    public void HealthCheck(DateTimeOffset lastWriteTime)
    {
        if (lastWriteTime > DateTimeOffset.Now.AddMinutes(1))
        {
            throw new HubException("The last write time lies in the future.");
        }
        lock (store.Gate)
        {
            store.Monitors[Context.ConnectionId].LastWriteTime = lastWriteTime;
        }
    }

    /// <summary>Records the monitor's statistics.</summary>
    public void UpdateMonitorStats(MonitorStatsBody request)
    {
        if (request.Stats is not { } stats || request.Details is null)
        {
            throw new HubException("Stats and Details are required.");
        }
        if (stats.TotalStrategyCount < 0 || stats.FileNotFoundCount < 0 || stats.SyncedCount < 0 || stats.UnsyncedCount < 0 || stats.DifferentCount < 0)
        {
            throw new HubException("Counts must not be negative.");
        }
        lock (store.Gate)
        {
            store.Monitors[Context.ConnectionId].LastStats = request;
        }
    }
}

/// <summary>Pushes Heartbeat(count) to every connection each HeartbeatSeconds.</summary>
internal sealed class Heartbeat(IHubContext<StrategyHub> hub, IConfiguration configuration) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(configuration.GetValue("HeartbeatSeconds", 5.0)));
        var count = 0;
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            await hub.Clients.All.SendAsync("Heartbeat", ++count, stoppingToken);
        }
    }
}
