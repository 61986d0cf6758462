/*
 * Tests StrategyModel, the console's strategy row. The model is mapped from the server's strategy
 * plus its last position log, then updated by local file events, server position notifications and
 * refreshed responses. The sync status comes from comparing the local position with the server
 * position, and stays UnSynced until both are known. Response, FileEvent and Notification build
 * the three inputs with fixed strategy id 7 and symbol TXF.
 */
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// The monitoring console's strategy rows: mapping from the server's responses and the sync status
/// that the local position file and the server position give together.
/// </summary>
public sealed class StrategyModelTests
{
    /// <summary>
    /// A null serverPosition leaves PositionChange out. The lower-case bar type and currency check
    /// that parsing ignores case, and the capital of 100_000.9 maps to 100_000.
    /// </summary>
    private static StrategyWithLastLogResponse Response(
        int? serverPosition, string name = "Breakout", string barType = "minutes", string currency = "twd") => new()
    {
        Strategy = new StrategyResponse
        {
            Id = 7, Name = name, DisplayName = "突破", Description = "d", SymbolRoot = "TX", MaxPosition = 2,
            BarInterval = 5, BarType = barType, InitialCapital = 100_000.9m, Currency = currency,
        },
        PositionChange = serverPosition is int position
            ? new PositionChangeLogResponse
            {
                Id = "2", PreviousLogId = "1", StrategyId = 7, Symbol = "TXF", PreviousPosition = 0,
                CurrentPosition = position, Price = 17000m, Datetime = new DateTime(2024, 5, 1, 1, 0, 0),
            }
            : null,
    };

    private static PositionFileChangedDomainEvent FileEvent(int position) => new()
    {
        FileName = "Breakout", FilePath = "/mc/Breakout.pos", CurrentPosition = position,
        LastWroteAt = DateTimeOffset.Now, DateTime = new DateTime(2024, 5, 1, 9, 5, 0), Symbol = "TXF", Price = 17010m,
    };

    private static PositionChangedData Notification(int position) => new()
    {
        Id = Guid.NewGuid(), PreviousLogId = Guid.NewGuid(), StrategyId = 7, Symbol = "TXF",
        PreviousPosition = 0, CurrentPosition = position, Price = 17000m, Datetime = DateTime.UtcNow,
    };

    [Fact]
    public void Loaded_strategy_follows_the_file_and_the_server_into_synced_and_mismatched()
    {
        // As the console loads it: the server's last position log gives the server position.
        var model = Response(serverPosition: 2).MapToStrategyModel();

        Assert.Equal(("Breakout", "TX", 2, 5), (model.Name, model.Symbol, model.MaxContracts, model.BarInterval));
        Assert.Equal((Resolution.Minutes, Currencies.TWD, 100_000), (model.Resolution, model.Currency, model.InitialCapital));
        Assert.Equal("2", model.CurrentPositionServer);
        // The log's 01:00, which has no kind, comes out as 09:00 at UTC+8, so it is read as UTC
        // and shown in the users' zone.
        Assert.Equal(new DateTimeOffset(2024, 5, 1, 9, 0, 0, TimeSpan.FromHours(8)), model.LastPositionChangedTime);
        // UnSynced because no local position is known yet.
        Assert.Equal(StrategySyncStatus.UnSynced, model.SyncStatus);

        model.UpdateWithFileEvent(FileEvent(2));
        // The file's 2 matches the server's 2; the file event's price becomes LastPrice.
        Assert.Equal(("2", StrategySyncStatus.Synced), (model.CurrentPositionLocal, model.SyncStatus));
        Assert.Equal(17010m, model.LastPrice);

        model.UpdateWithPositionChangedNotification(Notification(-1));
        // Server -1 against local 2 gives Diff.
        Assert.Equal(("-1", StrategySyncStatus.Diff), (model.CurrentPositionServer, model.SyncStatus));
    }

    /// <summary>
    /// Each null leaves that side unknown, which keeps the status UnSynced; known values give
    /// Synced when equal and Diff when not.
    /// </summary>
    [Theory]
    [InlineData(1, null, StrategySyncStatus.UnSynced)]
    [InlineData(null, 1, StrategySyncStatus.UnSynced)]
    [InlineData(1, 1, StrategySyncStatus.Synced)]
    [InlineData(0, 1, StrategySyncStatus.Diff)]
    public void Sync_status_needs_both_positions_and_compares_them(int? local, int? server, string expected)
    {
        var model = new StrategyModel();
        if (server is int s)
        {
            model.UpdateWithPositionChangedNotification(Notification(s));
        }
        if (local is int l)
        {
            model.WithCurrentPositionLocal(l);
        }

        Assert.Equal(expected, model.SyncStatus);
    }

    [Fact]
    public void A_strategy_without_a_position_log_is_flat_on_the_server()
    {
        var model = Response(serverPosition: null).MapToStrategyModel();

        // With no log, the server position reads "0" and there is no change time, so a local 0 is
        // Synced.
        Assert.Equal("0", model.CurrentPositionServer);
        Assert.Null(model.LastPositionChangedTime);
        Assert.Equal(StrategySyncStatus.Synced, model.WithCurrentPositionLocal(0).SyncStatus);
    }

    [Fact]
    public async Task An_execution_file_refreshes_times_and_price_but_not_the_local_position()
    {
        var model = new StrategyModel().WithCurrentPositionLocal(1);
        var execution = new ExecutionFileChangedDomainEvent
        {
            FileName = "xq", FilePath = "/xq/xq.exc", LastWroteAt = DateTimeOffset.Now, DateTime = DateTime.Now,
            Symbol = "2330", TradeType = "Buy", Quantity = 1m, Price = 600m, StrategyName = "Breakout",
        };
        // The delay makes the event's OccurredTime at least 50 ms old, which tells it apart from
        // the time the update is applied.
        await Task.Delay(50);

        model.UpdateWithFileEvent(execution);

        // An execution event leaves the local "1" as it is but sets LastPrice to 600.
        Assert.Equal(("1", 600m), (model.CurrentPositionLocal, model.LastPrice));
        Assert.NotNull(model.FileWroteAt);
        // The time the event occurred, not the time it was read.
        Assert.Equal(execution.OccurredTime, model.FilePositionUpdatedAt);
        Assert.True(DateTimeOffset.UtcNow - execution.OccurredTime >= TimeSpan.FromMilliseconds(50));
    }

    [Fact]
    public void Refreshing_from_the_server_updates_fields_and_server_position_and_the_status()
    {
        var model = Response(serverPosition: 2).MapToStrategyModel();
        model.UpdateWithFileEvent(FileEvent(2));

        var result = model.UpdateWithResponse(Response(serverPosition: 3, name: "Breakout2"));

        Assert.True(result.IsSuccess);
        Assert.Equal(("Breakout2", "3"), (model.Name, model.CurrentPositionServer));
        // Local 2 against the refreshed server 3 gives Diff.
        Assert.Equal(StrategySyncStatus.Diff, model.SyncStatus);
    }

    [Theory]
    [InlineData("Weeks", "TWD")]
    [InlineData("Days", "XYZ")]
    public void Unknown_bar_type_or_currency_throws(string barType, string currency)
    {
        // An unknown bar type ("Weeks") or currency ("XYZ") throws from both the initial mapping
        // and the refresh.
        Assert.ThrowsAny<ArgumentException>(() => Response(null, barType: barType, currency: currency).MapToStrategyModel());
        Assert.ThrowsAny<ArgumentException>(() => new StrategyModel().UpdateWithResponse(Response(null, barType: barType, currency: currency)));
    }
}
