// Stand-in for the Strategy Center server: the REST endpoints under /api that the Strategy
// Monitor clients call, working on the in-memory Store.
using Microsoft.AspNetCore.SignalR;
using static StrategyCenter.Program;

namespace StrategyCenter;

public sealed record LoginBody(string? Username, string? Account, string? Password);

public sealed record StrategyBody(string? Name, string? DisplayName, string? SymbolRoot, string? Description,
    int BarInterval, string? BarType, decimal InitialCapital, int MaxPosition, string? Currency);

public sealed record OrderBody(string? Symbol, decimal Price, int Qty, string? Bs,
    string? PositionType, string? OrderType, string? TimeInForce);

public sealed record HistoryOrder(DateTime Datetime, string? Symbol, double Price, int Qty);

public sealed record HistoryBody(int StrategyId, List<HistoryOrder>? Orders);

internal static class Api
{
    public static void Map(WebApplication app)
    {
        // One client sends "username", the other "account".
        app.MapPost("/api/users/login", (HttpContext context, LoginBody body, Store store) =>
        {
            var account = body.Username ?? body.Account;
            if (string.IsNullOrWhiteSpace(account) || string.IsNullOrEmpty(body.Password))
            {
                return Problem(context, 400, "Bad Request", "Account and password are required.");
            }
            return store.Login(account, body.Password) is { } token
                ? Results.Ok(new { accessToken = token.AccessToken, refreshToken = token.RefreshToken, expiresAt = token.ExpiresAt })
                : Problem(context, 401, "Unauthorized", "Wrong account or password.");
        });

        var api = app.MapGroup("/api");

        api.MapGet("/instruments", (Store store) => store.Instruments.Select(root => new { symbolRoot = root }));

        api.MapGet("/strategies", (HttpContext context, Store store) =>
        {
            lock (store.Gate)
            {
                return Results.Ok(store.Strategies.Where(s => s.UserAccount == User(context)).ToList());
            }
        });

        api.MapGet("/strategies/position", (HttpContext context, string? account, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(account))
            {
                return Problem(context, 400, "Bad Request", "The account query is required.");
            }
            if (account != User(context))
            {
                return Problem(context, 403, "Forbidden", $"Strategies of account '{account}' are not yours.");
            }
            lock (store.Gate)
            {
                return Results.Ok(store.Strategies.Where(s => s.UserAccount == account).Select(s => new
                {
                    strategy = s,
                    positionChange = store.PositionLogs.LastOrDefault(l => l.StrategyId == s.Id),
                }).ToList());
            }
        });

        api.MapPost("/strategies", (HttpContext context, StrategyBody body, Store store) =>
        {
            lock (store.Gate)
            {
                if (Invalid(context, body, store, null) is { } problem)
                {
                    return problem;
                }
                var strategy = new Strategy { Id = store.NextId(), UserAccount = User(context) };
                Apply(strategy, body);
                store.Strategies.Add(strategy);
                return Results.Created($"/api/strategies/{strategy.Id}", strategy);
            }
        });

        api.MapPatch("/strategies/{id:int}", (HttpContext context, int id, StrategyBody body, Store store) =>
        {
            lock (store.Gate)
            {
                if (store.FindStrategy(id, User(context)) is not { } strategy)
                {
                    return NotFound(context, id);
                }
                if (Invalid(context, body, store, strategy) is { } problem)
                {
                    return problem;
                }
                Apply(strategy, body);
                return Results.Ok(strategy);
            }
        });

        api.MapDelete("/strategies/{id:int}", (HttpContext context, int id, Store store) =>
        {
            lock (store.Gate)
            {
                if (store.FindStrategy(id, User(context)) is not { } strategy)
                {
                    return NotFound(context, id);
                }
                store.Strategies.Remove(strategy);
                store.Orders.RemoveAll(o => o.StrategyId == id);
                store.Transactions.RemoveAll(t => t.StrategyId == id);
                store.PositionLogs.RemoveAll(l => l.StrategyId == id);
                return Results.NoContent();
            }
        });

        api.MapGet("/strategies/{id:int}/positions", (HttpContext context, int id, Store store) =>
        {
            lock (store.Gate)
            {
                return store.FindStrategy(id, User(context)) is null
                    ? NotFound(context, id)
                    : Results.Ok(new { data = store.PositionLogs.Where(l => l.StrategyId == id).Reverse().ToList() });
            }
        });

        // Dates compare by day, both ends inclusive; simulated (uploaded history) rows only on request.
        api.MapGet("/strategies/{id:int}/transactions", (HttpContext context, int id, Store store) =>
        {
            var query = context.Request.Query;
            if (!DateTime.TryParse(query["datetime[gte]"], out var from) || !DateTime.TryParse(query["datetime[lte]"], out var to))
            {
                return Problem(context, 400, "Bad Request", "datetime[gte] and datetime[lte] must be dates.");
            }
            var page = int.TryParse(query["page"], out var p) && p > 0 ? p : 1;
            var pageSize = int.TryParse(query["pageSize"], out var size) && size > 0 ? size : 100;
            var includeSimulated = bool.TryParse(query["includeSimulated"], out var simulated) && simulated;
            lock (store.Gate)
            {
                if (store.FindStrategy(id, User(context)) is null)
                {
                    return NotFound(context, id);
                }
                var rows = store.Transactions
                    .Where(t => t.StrategyId == id && t.Datetime.Date >= from.Date && t.Datetime.Date <= to.Date && (includeSimulated || !t.Simulated))
                    .OrderBy(t => t.Datetime)
                    .Skip((page - 1) * pageSize).Take(pageSize).ToList();
                return Results.Ok(new { data = rows });
            }
        });

        // A placed order is filled at once: it records the order and its transaction (in UTC) and pushes
        // OrderExecuted to every hub connection of the account.
        api.MapPost("/strategies/{id:int}/orders", async (HttpContext context, int id, OrderBody body, Store store, IHubContext<StrategyHub> hub) =>
        {
            var side = body.Bs;
            if (string.IsNullOrWhiteSpace(body.Symbol) || body.Qty <= 0 || body.Price < 0 || side is not ("B" or "S"))
            {
                return Problem(context, 400, "Bad Request", "An order needs a symbol, a positive qty, a price of 0 or more and side B or S.");
            }
            Order order;
            Transaction transaction;
            Strategy strategy;
            lock (store.Gate)
            {
                if (store.FindStrategy(id, User(context)) is not { } found)
                {
                    return NotFound(context, id);
                }
                strategy = found;
                var now = DateTimeOffset.Now;
                order = new Order(store.NextId(), id, body.Symbol, body.Price, now, now, body.Qty, side, "Filled",
                    body.PositionType ?? "A", body.OrderType ?? "Market", body.TimeInForce ?? "IOC");
                transaction = new Transaction(store.NextId(), id, order.Id, body.Symbol, (double)body.Price, 0, 0,
                    now.UtcDateTime, body.Qty, side, order.PositionType, false);
                store.Orders.Add(order);
                store.Transactions.Add(transaction);
            }
            await hub.Clients.Group(strategy.UserAccount).SendAsync("OrderExecuted", new
            {
                data = new
                {
                    id = (long)transaction.Id, strategyId = id, internalOrderId = (long)order.Id, price = order.Price,
                    commission = 0m, tax = 0m, datetime = order.DealedDatetime, qty = body.Qty, bs = side,
                    positionType = order.PositionType, symbol = order.Symbol, strategyName = strategy.Name, displayName = strategy.DisplayName,
                },
            });
            return Results.Ok(order);
        });

        api.MapDelete("/strategies/{id:int}/orders", (HttpContext context, int id, Store store) =>
        {
            lock (store.Gate)
            {
                if (store.FindStrategy(id, User(context)) is null)
                {
                    return NotFound(context, id);
                }
                store.Orders.RemoveAll(o => o.StrategyId == id);
                store.Transactions.RemoveAll(t => t.StrategyId == id);
                return Results.NoContent();
            }
        });

        // Uploaded history becomes simulated transactions; a negative qty is a sell.
        api.MapPost("/internalOrders/history", (HttpContext context, HistoryBody body, Store store) =>
        {
            if (body.Orders is not { Count: > 0 } orders || orders.Any(o => o.Qty == 0 || string.IsNullOrWhiteSpace(o.Symbol)))
            {
                return Problem(context, 400, "Bad Request", "History needs at least one order, each with a symbol and a non-zero qty.");
            }
            lock (store.Gate)
            {
                if (store.FindStrategy(body.StrategyId, User(context)) is null)
                {
                    return NotFound(context, body.StrategyId);
                }
                store.Transactions.AddRange(orders.Select(o => new Transaction(store.NextId(), body.StrategyId, 0, o.Symbol!,
                    o.Price, 0, 0, o.Datetime, Math.Abs(o.Qty), o.Qty > 0 ? "B" : "S", "A", true)));
                return Results.NoContent();
            }
        });
    }

    private static string User(HttpContext context) => context.User.Identity!.Name!;

    private static IResult NotFound(HttpContext context, int id) =>
        Problem(context, 404, "Not Found", $"Strategy {id} does not exist.");

    /// <summary>Checks a create (current null) or update body; a name taken by another strategy of the account is a conflict.</summary>
    private static IResult? Invalid(HttpContext context, StrategyBody body, Store store, Strategy? current)
    {
        var detail = string.IsNullOrWhiteSpace(body.Name) ? "Name is required."
            : !store.Instruments.Contains(body.SymbolRoot ?? "") ? $"Unknown symbol root '{body.SymbolRoot}'."
            : body.BarInterval <= 0 || body.MaxPosition <= 0 || body.InitialCapital <= 0 ? "BarInterval, MaxPosition and InitialCapital must be positive."
            : null;
        if (detail is not null)
        {
            return Problem(context, 400, "Bad Request", detail);
        }
        return store.Strategies.Any(s => s != current && s.UserAccount == User(context) && s.Name == body.Name)
            ? Problem(context, 409, "Conflict", $"A strategy named '{body.Name}' already exists.")
            : null;
    }

    private static void Apply(Strategy strategy, StrategyBody body)
    {
        strategy.Name = body.Name!;
        strategy.DisplayName = body.DisplayName ?? "";
        strategy.SymbolRoot = body.SymbolRoot!;
        strategy.Description = body.Description ?? "";
        strategy.BarInterval = body.BarInterval;
        strategy.BarType = body.BarType ?? "";
        strategy.InitialCapital = body.InitialCapital;
        strategy.MaxPosition = body.MaxPosition;
        strategy.Currency = body.Currency ?? "";
        strategy.UpdatedDateTime = DateTimeOffset.Now;
    }
}
