/*
 * Runs the REST client against the server app started by StandInTests. It covers sign-in, strategy
 * create, list, update and delete, transactions, order-history upload, instruments, and how server
 * errors turn into Result failures. Most tests start from SignInAsync, which returns a client with
 * the base address and bearer token already set, and then add strategies through
 * CreateStrategyAsync. xUnit builds a new instance per test, so each test gets its own server and
 * sees only the strategies it created.
 */
using System.Net;
using System.Net.Sockets;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Resources.Tests;

/// <summary>
/// The REST client's jobs against the Strategy Center stand-in.
/// </summary>
public sealed class ResourceServiceTests : StandInTests
{
    [Fact]
    public async Task GetToken_gives_a_token_that_authorises_later_calls()
    {
        // This client has only the base address; the token returned below is then shown to be
        // enough on its own for a list call.
        var resources = Services.GetRequiredService<IResourceService>().WithBaseAddress(Url);

        var token = await resources.GetTokenAsync("tester", "tester-password");

        Assert.True(token.IsSuccess);
        Assert.NotEmpty(token.Value.AccessToken);
        Assert.NotEmpty(token.Value.RefreshToken);
        Assert.True((await resources.WithBearerToken(token.Value.AccessToken).ListStrategiesAsync()).IsSuccess);
    }

    [Fact]
    public async Task Strategies_are_listed_alone_and_with_their_last_position_log()
    {
        var resources = await SignInAsync();
        var strategy = await CreateStrategyAsync(resources, "Breakout");

        var listed = await resources.ListStrategiesAsync();
        var withLogs = await resources.ListStrategiesByUserAsync("tester");

        // Copies the created strategy's TradingSymbolRoots into the listed one, so the comparison
        // leaves that field out.
        Assert.Equal(strategy, Assert.Single(listed.Value) with { TradingSymbolRoots = strategy.TradingSymbolRoots });
        var row = Assert.Single(withLogs.Value);
        Assert.Equal(strategy.Id, row.Strategy.Id);
        Assert.Equal("tester", row.Strategy.UserAccount);
        // A strategy with no position change yet comes back with a null PositionChange.
        Assert.Null(row.PositionChange);
    }

    [Fact]
    public async Task A_strategy_is_created_updated_and_deleted()
    {
        var resources = await SignInAsync();
        var created = await CreateStrategyAsync(resources, "Breakout");

        // The update must keep the id; name, symbol root, bar interval and max position are
        // checked afterwards.
        var updated = await resources.UpdateStrategyAsync(created.Id, new UpdateStrategyRequest
        {
            Name = "Breakout2",
            DisplayName = "Breakout two",
            SymbolRoot = "MTX",
            Description = "renamed",
            BarInterval = 15,
            BarType = "Minute",
            InitialCapital = 50_000,
            MaxPosition = 3,
            Currency = "TWD",
        });
        var deleted = await resources.DeleteStrategyAsync(created.Id);

        Assert.Equal("Breakout", created.Name);
        Assert.Equal(created.Id, updated.Value.Id);
        Assert.Equal(("Breakout2", "MTX", 15, 3), (updated.Value.Name, updated.Value.SymbolRoot, updated.Value.BarInterval, updated.Value.MaxPosition));
        Assert.True(deleted.IsSuccess);
        // The list is empty after the delete because this was the only strategy on this test's
        // server.
        Assert.Empty((await resources.ListStrategiesAsync()).Value);
    }

    [Fact]
    public async Task Transactions_are_listed_by_day_and_cleared()
    {
        var resources = await SignInAsync();
        var strategy = await CreateStrategyAsync(resources, "Breakout");
        // Places a one-lot sell at 21000 so that exactly one transaction exists. The order result
        // is not checked here.
        await resources.PlaceOrderAsync(strategy.Id, new PlaceOrderRequest
        {
            Symbol = "TXF", Price = 21000m, Quantity = 1, TradeType = "S", PositionType = "A", OrderType = "Market", TimeInForce = "IOC",
        });

        // The server keeps the fill time in UTC, so the fill falls on the UTC day.
        var day = DateTime.UtcNow.Date;
        var today = await resources.ListStrategyTransactionsAsync(strategy.Id, day, day);
        // The previous UTC day must come back empty, which shows the listing filters by day.
        var yesterday = await resources.ListStrategyTransactionsAsync(strategy.Id, day.AddDays(-1), day.AddDays(-1));
        var cleared = await resources.ClearStrategyTransactionsAsync(strategy.Id);

        var transaction = Assert.Single(today.Value.Data);
        // Price and quantity come back as doubles, so 21000m is compared as 21000d.
        Assert.Equal((strategy.Id, "TXF", 21000d, 1d, "S"), (transaction.StrategyId, transaction.Symbol, transaction.Price, transaction.Qty, transaction.Bs));
        Assert.Empty(yesterday.Value.Data);
        Assert.True(cleared.IsSuccess);
        Assert.Empty((await resources.ListStrategyTransactionsAsync(strategy.Id, day, day)).Value.Data);
    }

    [Fact]
    public async Task Uploaded_order_history_becomes_transactions_of_its_day()
    {
        var resources = await SignInAsync();
        var strategy = await CreateStrategyAsync(resources, "Breakout");
        // A fixed day, so both uploaded rows, at 09:00 and 13:00, fall on it.
        var day = new DateTime(2024, 1, 2);

        // Qty 1 and -1 are expected back as a B and an S transaction respectively.
        var uploaded = await resources.CreateInternalOrderHistoryAsync(strategy.Id,
        [
            new() { Datetime = day.AddHours(9), Symbol = "TXF", Price = 17500, Qty = 1 },
            new() { Datetime = day.AddHours(13), Symbol = "TXF", Price = 17600, Qty = -1 },
        ]);
        // Only the day of start and end counts.
        var listed = await resources.ListStrategyTransactionsAsync(strategy.Id, day.AddHours(12), day.AddHours(12));

        Assert.True(uploaded.IsSuccess);
        // Both rows come back although start and end are both 12:00: B then S, at 17500 and 17600.
        Assert.Equal(["B", "S"], listed.Value.Data.Select(t => t.Bs));
        Assert.Equal([17500d, 17600d], listed.Value.Data.Select(t => t.Price));
    }

    [Fact]
    public async Task Instruments_are_listed()
    {
        var resources = await SignInAsync();

        var instruments = await resources.ListInstrumentsAsync();

        Assert.Contains(instruments.Value, instrument => instrument.SymbolRoot == "TX");
    }

    /// <summary>
    /// One value per error case: a wrong password, a missing token, unknown id 999, and a second
    /// strategy with the same name.
    /// </summary>
    public enum Failure { WrongPassword, NoToken, UnknownStrategy, DuplicateName }

    /// <summary>
    /// Problem details map by their status and carry their detail; a non-JSON error body becomes
    /// an Unexpected error carrying its text.
    /// </summary>
    [Theory]
    [InlineData(Failure.WrongPassword, ErrorType.Unauthorized, "password")]
    [InlineData(Failure.NoToken, ErrorType.Unexpected, "bearer token")]
    [InlineData(Failure.UnknownStrategy, ErrorType.NotFound, "999")]
    [InlineData(Failure.DuplicateName, ErrorType.Conflict, "Twice")]
    public async Task Server_errors_become_failures_of_their_kind(Failure failure, ErrorType type, string message)
    {
        var resources = await SignInAsync();
        // A duplicate needs the name to exist already, so one strategy named Twice is created
        // before the failing call.
        if (failure == Failure.DuplicateName)
        {
            await CreateStrategyAsync(resources, "Twice");
        }

        // Each branch yields a Result. A bad password must map to Unauthorized, a call without a
        // token to Unexpected, id 999 to NotFound and the duplicate to Conflict. Each message must
        // contain the row's text.
        Result result = failure switch
        {
            Failure.WrongPassword => await resources.GetTokenAsync("tester", "wrong"),
            Failure.NoToken => await Services.GetRequiredService<IResourceService>().WithBaseAddress(Url).ListInstrumentsAsync(),
            Failure.UnknownStrategy => await resources.DeleteStrategyAsync(999),
            _ => await resources.CreateStrategyAsync(NewStrategy("Twice")),
        };

        Assert.True(result.IsFailure);
        Assert.Equal(type, result.Error.Type);
        Assert.Contains(message, result.Error.Message);
    }

    [Fact]
    public async Task An_unreachable_server_fails_login_and_throws_from_other_calls()
    {
        // Port 0 lets the OS pick a free port; stopping the listener right away leaves a port
        // where nothing listens.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var resources = Services.GetRequiredService<IResourceService>().WithBaseAddress(url);

        var token = await resources.GetTokenAsync("tester", "tester-password");

        // Login turns the connection failure into an Unavailable error, while ListInstrumentsAsync
        // lets the HttpRequestException escape.
        Assert.Equal(ErrorType.Unavailable, token.Error.Type);
        await Assert.ThrowsAsync<HttpRequestException>(() => resources.ListInstrumentsAsync());
    }
}
