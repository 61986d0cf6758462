/*
 * Gives each Resources test instance its own server and provider. The constructor builds both,
 * InitializeAsync starts the server and saves the settings, and DisposeAsync closes an open hub
 * connection before disposing the provider and then stopping the server. The helpers sign in,
 * connect and wait for the next messenger message of a type. The messenger holds recipients only
 * weakly, so the recipients created for each wait are kept in a list for the test's lifetime.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using SeldeVia.StrategyMonitor.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Resources.Tests;

/// <summary>
/// Starts the Strategy Center stand-in on a free loopback port and wires the clients with the
/// program's own registrations: settings store, Infrastructure's current user and sign-in, and
/// Resources' REST and SignalR services, all sharing one real messenger.
/// </summary>
[Collection(nameof(HomeFolderCollection))]
public abstract class StandInTests : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the server pick a free port, read back through Url. A 0.2-second heartbeat keeps
    /// the heartbeat waits short.
    /// </summary>
    protected readonly WebApplication Server =
        global::StrategyCenter.Program.CreateApp(["--urls", "http://127.0.0.1:0", "--HeartbeatSeconds", "0.2"]);
    /// <summary>
    /// A weak-reference messenger may drop a recipient nothing else holds, which is why _recipients
    /// keeps them.
    /// </summary>
    protected readonly IMessenger Messenger = new WeakReferenceMessenger();
    protected readonly ServiceProvider Services;
    /// <summary>
    /// Keeps every recipient registered by Next alive until the test instance goes away.
    /// </summary>
    private readonly List<object> _recipients = [];

    protected StandInTests()
    {
        Services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(Messenger)
            .AddUserSettingsStorage()
            .AddStrategyCenter(new ConfigurationBuilder().Build())
            .AddStrategyCenter()
            .AddSingleton<ISignInManager, SignInManager>()
            .BuildServiceProvider();
    }

    /// <summary>
    /// Read only after InitializeAsync has started the server.
    /// </summary>
    protected string Url => Server.Urls.First();

    public async Task InitializeAsync()
    {
        await Server.StartAsync();
        // What the sign-in page saves and the SignalR service reads.
        Services.GetRequiredService<IUserSettingsStorageManager>()
            .Write(new UserSettings { Username = "tester", StrategyCenterUrl = Url });
    }

    public async Task DisposeAsync()
    {
        // Closes an open hub connection first, then the provider, then the server the connection
        // points at.
        var hub = Services.GetRequiredService<ISignalRService>();
        if (hub.IsConnected)
        {
            await hub.DisconnectAsync();
        }
        await Services.DisposeAsync();
        await Server.StopAsync();
        await Server.DisposeAsync();
    }

    /// <summary>Signs in as the program does and returns the REST service set up as MainViewModel sets it up.</summary>
    protected async Task<IResourceService> SignInAsync()
    {
        // Fails the test at once if sign-in fails, so callers can use the returned client without
        // checking.
        var user = await Services.GetRequiredService<ISignInManager>()
            .SignInAsync(new SignInRequest("tester", "tester-password", Url));
        Assert.True(user.IsSuccess);
        return Services.GetRequiredService<IResourceService>()
            .WithBaseAddress(Url)
            .WithBearerToken(user.Value.AccessToken);
    }

    protected async Task<ISignalRService> ConnectAsync()
    {
        // Registered before connecting so the connected notification cannot slip past.
        var connected = Next<SignalRConnectedNotification>();
        var hub = Services.GetRequiredService<ISignalRService>();
        var result = await hub.EstablishConnectionAsync();
        Assert.True(result.IsSuccess, result.IsFailure ? result.Error.Message : null);
        await connected;
        return hub;
    }

    /// <summary>The next message of type T the messenger delivers (registered before the call that causes it).</summary>
    protected Task<T> Next<T>() where T : class
    {
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inside the
        // messenger's send call.
        var received = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        var recipient = new object();
        _recipients.Add(recipient);
        // Each call registers a new recipient, so earlier waits stay registered. TrySetResult
        // ignores every message after the first.
        Messenger.Register<object, T>(recipient, (_, message) => received.TrySetResult(message));
        // WaitAsync turns a missing message into a TimeoutException after ten seconds instead of a
        // hang.
        return received.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    protected static async Task<StrategyResponse> CreateStrategyAsync(IResourceService resources, string name)
    {
        var created = await resources.CreateStrategyAsync(NewStrategy(name));
        Assert.True(created.IsSuccess, created.IsFailure ? created.Error.Message : null);
        return created.Value;
    }

    /// <summary>
    /// A strategy on symbol root TX with max position 2; tests vary only the name.
    /// </summary>
    protected static CreateStrategyRequest NewStrategy(string name) => new()
    {
        Name = name,
        DisplayName = name + " (display)",
        SymbolRoot = "TX",
        Description = "",
        BarInterval = 5,
        BarType = "Minute",
        InitialCapital = 100_000,
        MaxPosition = 2,
        Currency = "TWD",
    };

    /// <summary>
    /// Targets the given position for TXF at 21000, timestamped with the current time.
    /// </summary>
    protected static ChangePositionRequest ChangeTo(StrategyResponse strategy, int position) => new()
    {
        Data = new()
        {
            StrategyId = strategy.Id,
            TargetPosition = position,
            Datetime = DateTimeOffset.Now,
            LastFileWriteTime = DateTimeOffset.Now,
            Symbol = "TXF",
            Price = 21000m,
        },
    };
}
