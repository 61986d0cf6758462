// Stand-in for the Strategy Center server (the real server cannot be had): the in-memory state
// behind its REST API and SignalR hub. Nothing is persisted; every start begins empty apart from
// the accounts and instruments of its settings file.
using System.Security.Cryptography;

namespace StrategyCenter;

public sealed class Strategy
{
    public int Id { get; init; }
    public string Name { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string UserAccount { get; init; } = "";
    public string SymbolRoot { get; set; } = "";
    public IEnumerable<string> TradingSymbolRoots => [SymbolRoot];
    public string Description { get; set; } = "";
    public int BarInterval { get; set; }
    public string BarType { get; set; } = "";
    public decimal InitialCapital { get; set; }
    public string Currency { get; set; } = "";
    public int MaxPosition { get; set; }
    public DateTimeOffset UpdatedDateTime { get; set; }
    public bool EnableTrading { get; set; } = true;
    public bool EnableSubscription { get; set; }
    public bool EnableUpload { get; set; } = true;
}

public sealed record Order(int Id, int StrategyId, string Symbol, decimal Price, DateTimeOffset CreatedDatetime,
    DateTimeOffset? DealedDatetime, decimal Qty, string Bs, string Status, string PositionType, string OrderType, string TimeInForce);

public sealed record Transaction(int Id, int StrategyId, int OrderId, string Symbol, double Price, double Commission,
    double Tax, DateTime Datetime, double Qty, string Bs, string PositionType, bool Simulated);

public sealed record PositionLog(Guid Id, Guid PreviousLogId, int StrategyId, string Symbol, int PreviousPosition,
    int CurrentPosition, decimal Price, DateTime Datetime);

/// <summary>What one hub connection (one monitor) last reported.</summary>
public sealed class MonitorState(string account, string hostName)
{
    public string Account { get; } = account;
    public string HostName { get; } = hostName;
    public DateTimeOffset? LastWriteTime { get; set; }
    public object? LastStats { get; set; }
}

public sealed class Store
{
    /// <summary>Every read or change of the lists below holds this lock.</summary>
    public object Gate { get; } = new();
    public List<Strategy> Strategies { get; } = [];
    public List<Order> Orders { get; } = [];
    public List<Transaction> Transactions { get; } = [];
    public List<PositionLog> PositionLogs { get; } = [];
    public Dictionary<string, MonitorState> Monitors { get; } = [];
    public IReadOnlyList<string> Instruments { get; }

    private readonly Dictionary<string, string> _passwords;
    private readonly Dictionary<string, (string Account, DateTimeOffset ExpiresAt)> _tokens = [];
    private readonly TimeSpan _tokenLifetime;
    private int _lastId;

    public Store(IConfiguration configuration)
    {
        _passwords = configuration.GetSection("Accounts").GetChildren()
            .ToDictionary(a => a["Account"]!, a => a["Password"]!);
        Instruments = configuration.GetSection("Instruments").Get<string[]>() ?? [];
        _tokenLifetime = TimeSpan.FromMinutes(configuration.GetValue("TokenMinutes", 480));
    }

    public int NextId() => Interlocked.Increment(ref _lastId);

    /// <summary>Issues a new bearer token for a known account and matching password, else null.</summary>
    public (string AccessToken, string RefreshToken, DateTimeOffset ExpiresAt)? Login(string account, string password)
    {
        if (!_passwords.TryGetValue(account, out var expected) || expected != password)
        {
            return null;
        }
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var expiresAt = DateTimeOffset.UtcNow + _tokenLifetime;
        lock (Gate)
        {
            _tokens[token] = (account, expiresAt);
        }
        return (token, Convert.ToHexString(RandomNumberGenerator.GetBytes(32)), expiresAt);
    }

    /// <summary>The account a live token belongs to, or null for an unknown or expired token.</summary>
    public string? Authenticate(string? token)
    {
        lock (Gate)
        {
            return token is not null && _tokens.TryGetValue(token, out var entry) && entry.ExpiresAt > DateTimeOffset.UtcNow
                ? entry.Account
                : null;
        }
    }

    public Strategy? FindStrategy(int id, string account) =>
        Strategies.FirstOrDefault(s => s.Id == id && s.UserAccount == account);
}
