/*
 * Integration tests for the sign-in page's view model against the Strategy Center app, which runs
 * on a free loopback port. InitializeAsync starts that server first, because its address is known
 * only once it is bound, then puts the address into an in-memory configuration from which
 * AddModules builds the services. Each test resolves the page, runs its initialize command, then
 * sets the fields and runs Submit; the tests check the current user, the UserLoggedInMessage seen
 * through an Inbox on a private messenger, and the saved settings file. The last test goes on from
 * the signed-in user to creating a strategy, pushing a position through the hub and listing the
 * strategies.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Identity;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DomainSettings = SeldeVia.StrategyMonitor.Domain.IUserSettingsStorageManager;
using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// The sign-in page's view model against the Strategy Center stand-in, built from the program's own
/// registrations (Program.AddModules, and the sign-in manager and page model as AddPresentationServices
/// registers them), then the monitoring console's load of that account's strategies.
/// </summary>
[Collection(UserFolders.Name)]
public sealed class SignInTests : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the OS choose a free port; the real address appears in Urls after StartAsync.
    /// </summary>
    private readonly WebApplication _server = StrategyCenter.Program.CreateApp(["--urls", "http://127.0.0.1:0"]);
    /// <summary>
    /// Each test instance has its own messenger, so an inbox sees only the messages sent by its own
    /// test.
    /// </summary>
    private readonly IMessenger _messenger = new WeakReferenceMessenger();
    private ServiceProvider _services = null!;

    /// <summary>
    /// Meaningful only after StartAsync, when Urls carries the bound port.
    /// </summary>
    private string Url => _server.Urls.First();

    public async Task InitializeAsync()
    {
        await _server.StartAsync();
        // Deleting the settings file means the page opens with no saved account, and lets the
        // failing tests use the file's absence to show that nothing was saved.
        UserFolders.Remove(UserFolders.SettingsFile);

        // A single base address at index 0, so the page offers exactly one server and preselects
        // it.
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["StrategyCenter:BaseAddresses:0"] = Url,
                ["DistributionUrl"] = Url + "/releases",
            })
            .Build();
        _services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(configuration)
            .AddModules(configuration, _messenger)
            .AddSingleton<ISignInManager, SignInManager>()
            .AddScoped<SignInViewModel>()
            .BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        // Tear-down runs in the reverse order of setup: the services first, then the server they
        // talked to.
        await _services.DisposeAsync();
        await _server.StopAsync();
        await _server.DisposeAsync();
    }

    /// <summary>
    /// The initialize command fills ServerUrls, ServerUrl and any saved account, as the assertions
    /// below rely on.
    /// </summary>
    private async Task<SignInViewModel> OpenPageAsync()
    {
        var page = _services.GetRequiredService<SignInViewModel>();
        await page.InitializeAsyncCommand.ExecuteAsync(null);
        return page;
    }

    [Fact]
    public async Task Submit_signs_in_saves_account_and_server_and_tells_every_listener()
    {
        // Registered before Submit, so the login message cannot be sent before the inbox listens.
        var inbox = new Inbox<UserLoggedInMessage>(_messenger);
        var page = await OpenPageAsync();
        Assert.Equal([Url], page.ServerUrls);
        Assert.Equal(Url, page.ServerUrl);

        // The spaces are trimmed: the current user and the saved settings both hold "tester".
        page.Account = " tester ";
        page.Password = "tester-password";
        await page.SubmitCommand.ExecuteAsync(null);

        Assert.False(page.HasError, page.ErrorMessage);
        var user = _services.GetRequiredService<ICurrentUser>();
        Assert.Equal("tester", user.UserAccount);
        // The message carries the same user object that ICurrentUser now holds.
        Assert.Same(user.Current, Assert.Single(inbox.Items).Value);
        var saved = _services.GetRequiredService<IUserSettingsStorageManager>().Current;
        Assert.Equal(("tester", Url), (saved.UserName, saved.StrategyCenterUrl));

        // The next opening of the page offers the saved account and server.
        var again = await OpenPageAsync();
        Assert.Equal(("tester", Url), (again.Account, again.ServerUrl));
    }

    /// <summary>
    /// Each case leaves one field unusable (an empty account, a whitespace-only password, or a
    /// cleared server), and all three get the same message.
    /// </summary>
    [Theory]
    [InlineData("", "tester-password", true)]
    [InlineData("tester", " ", true)]
    [InlineData("tester", "tester-password", false)]
    public async Task Submit_refuses_empty_fields_with_its_message(string account, string password, bool withServer)
    {
        var inbox = new Inbox<UserLoggedInMessage>(_messenger);
        var page = await OpenPageAsync();
        (page.Account, page.Password) = (account, password);
        if (!withServer)
        {
            page.ServerUrl = "";
        }

        await page.SubmitCommand.ExecuteAsync(null);

        Assert.Equal("請輸入帳號、密碼,並選擇伺服器位址。", page.ErrorMessage);
        Assert.True(page.HasError);
        Assert.Null(_services.GetRequiredService<ICurrentUser>().Current);
        Assert.Empty(inbox.Items);
        // No settings file means that Submit saved nothing.
        Assert.False(File.Exists(UserFolders.SettingsFile));
    }

    [Fact]
    public async Task Submit_with_a_wrong_password_shows_the_server_message_and_keeps_everything()
    {
        var inbox = new Inbox<UserLoggedInMessage>(_messenger);
        var page = await OpenPageAsync();
        (page.Account, page.Password) = ("tester", "wrong");

        await page.SubmitCommand.ExecuteAsync(null);

        // The server's own text for a wrong password reaches the page unchanged.
        Assert.Equal("Wrong account or password.", page.ErrorMessage);
        Assert.Null(_services.GetRequiredService<ICurrentUser>().Current);
        Assert.Empty(inbox.Items);
        Assert.False(File.Exists(UserFolders.SettingsFile));
    }

    [Fact]
    public async Task After_sign_in_the_console_loads_that_accounts_strategies_with_their_last_position_from_the_saved_server()
    {
        var page = await OpenPageAsync();
        (page.Account, page.Password) = ("tester", "tester-password");
        await page.SubmitCommand.ExecuteAsync(null);
        var user = _services.GetRequiredService<ICurrentUser>();

        // As MainViewModel does on UserLoggedInMessage: server from the one settings file, the user's token.
        var settings = _services.GetRequiredService<DomainSettings>().Read().Value;
        // Builds the resource client the same way the console does: the saved server address,
        // authorised with the signed-in user's access token.
        var resources = _services.GetRequiredService<IResourceService>()
            .WithBaseAddress(settings.StrategyCenterUrl)
            .WithBearerToken(user.Current!.AccessToken);
        // As the strategy editor creates one.
        var created = await resources.CreateStrategyAsync(new CreateStrategyRequest
        {
            Name = "Breakout", DisplayName = "突破", SymbolRoot = "TX", Description = "d", BarInterval = 5,
            BarType = Resolution.Minutes.ToString(), InitialCapital = 100_000, MaxPosition = 1, Currency = Currencies.TWD.ToString(),
        });
        // The server's error message is shown only on failure, as the assertion's user message.
        Assert.True(created.IsSuccess, created.IsFailure ? created.Error.Message : null);
        // As a position file's change goes to the server: its time in the users' zone (UTC+8).
        var hub = _services.GetRequiredService<ISignalRService>();
        Assert.True((await hub.EstablishConnectionAsync()).IsSuccess);
        // 09:05 at UTC+8 is 01:05 UTC.
        var changedAt = new DateTimeOffset(2024, 5, 1, 9, 5, 0, TimeSpan.FromHours(8));
        Assert.True((await hub.ChangePositionAsync(new ChangePositionRequest
        {
            Data = new() { StrategyId = created.Value.Id, TargetPosition = 1, Datetime = changedAt, LastFileWriteTime = changedAt, Symbol = "TXF", Price = 17000m },
        })).IsSuccess);
        await hub.DisconnectAsync();

        var listed = await resources.ListStrategiesByUserAsync(user.UserAccount!);

        Assert.True(listed.IsSuccess, listed.IsFailure ? listed.Error.Message : null);
        var model = Assert.Single(listed.Value).MapToStrategyModel();
        Assert.Equal((created.Value.Id, "Breakout", "TX"), (model.Id, model.Name, model.Symbol));
        // The server position is the string "1", taken from the pushed TargetPosition of 1.
        Assert.Equal((Resolution.Minutes, Currencies.TWD, 100_000, "1"), (model.Resolution, model.Currency, model.InitialCapital, model.CurrentPositionServer));
        // DateTimeOffset equality compares instants, so this holds whatever offset the listed time
        // comes back with.
        Assert.Equal(changedAt, model.LastPositionChangedTime);
    }
}
