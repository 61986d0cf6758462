/*
 * Integration tests for SignInManager, registered as the program registers it, against the
 * Strategy Center app on a free loopback port. A successful sign-in sets the current user and the
 * current server URL, after which client calls made without a URL go to that server with the
 * user's token, until Clear makes them Unauthorized. The theory maps each kind of bad server
 * address to its error code and type, and checks that a failed sign-in sets neither the user nor
 * the server.
 */
using System.Net;
using System.Net.Sockets;
using SeldeVia.SharedKernel;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Infrastructure.Tests;

/// <summary>
/// Sign-in and later calls through the program's own registrations, against the Strategy Center stand-in.
/// </summary>
public sealed class SignInTests : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the OS pick a free port; ServerUrl reads the bound address after start.
    /// </summary>
    private readonly WebApplication _server = StrategyCenter.Program.CreateApp(["--urls", "http://127.0.0.1:0"]);
    private readonly ServiceProvider _services;

    public SignInTests()
    {
        // The same registrations as the program: AddStrategyCenter, and the sign-in manager as the Desktop registers it.
        var services = new ServiceCollection()
            .AddLogging()
            .AddStrategyCenter(new ConfigurationBuilder().Build())
            .AddSingleton<ISignInManager, SignInManager>();
        _services = services.BuildServiceProvider();
    }

    private string ServerUrl => _server.Urls.First();

    public Task InitializeAsync() => _server.StartAsync();

    public async Task DisposeAsync()
    {
        await _services.DisposeAsync();
        await _server.StopAsync();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task SignIn_succeeds_sets_current_user_and_server_and_later_calls_carry_the_token_until_cleared()
    {
        var currentUser = _services.GetRequiredService<ICurrentUser>();
        var client = _services.GetRequiredService<IStrategyCenterClient>();

        var result = await _services.GetRequiredService<ISignInManager>()
            .SignInAsync(new SignInRequest("tester", "tester-password", ServerUrl));

        Assert.True(result.IsSuccess, result.IsFailure ? result.Error.Message : null);
        Assert.Equal("tester", result.Value.Account);
        Assert.False(string.IsNullOrEmpty(result.Value.AccessToken));
        Assert.True(result.Value.ExpiresAt > result.Value.SignedInAt);
        Assert.Same(result.Value, currentUser.Current);
        Assert.Equal(ServerUrl, _services.GetRequiredService<ICurrentServerUrl>().Current);

        // No server URL given: the call goes to the current server, authorised by the signed-in user's token.
        var listed = await client.ListStrategiesAsync();
        Assert.True(listed.IsSuccess, listed.IsFailure ? listed.Error.Message : null);

        currentUser.Clear();
        var afterClear = await client.ListStrategiesAsync();
        // With the user cleared the client sends no token, and the server refuses the call.
        Assert.True(afterClear.IsFailure);
        Assert.Equal(ErrorType.Unauthorized, afterClear.Error.Type);
    }

    public enum Server { Running, Unreachable, None, NoScheme, HostAsScheme }

    [Theory]
    [InlineData(Server.Running, "StrategyCenter.Unauthorized", ErrorType.Unauthorized)]
    [InlineData(Server.Unreachable, "StrategyCenter.ConnectionError", ErrorType.Unavailable)]
    [InlineData(Server.None, "StrategyCenter.NotConfigured", ErrorType.Unexpected)]
    [InlineData(Server.NoScheme, "StrategyCenter.InvalidUrl", ErrorType.Invalid)]
    [InlineData(Server.HostAsScheme, "StrategyCenter.InvalidUrl", ErrorType.Invalid)]
    public async Task SignIn_fails_without_touching_the_current_user_or_server(Server server, string code, ErrorType type)
    {
        var url = server switch
        {
            Server.Running => ServerUrl,
            Server.Unreachable => ClosedLoopbackUrl(),
            // Typed without "http://": no scheme at all, or the host read as the scheme.
            Server.NoScheme => ServerUrl["http://".Length..],
            Server.HostAsScheme => "localhost:" + new Uri(ServerUrl).Port,
            _ => null,
        };

        var result = await _services.GetRequiredService<ISignInManager>()
            .SignInAsync(new SignInRequest("tester", "wrong-password", url));

        Assert.True(result.IsFailure);
        Assert.Equal(code, result.Error.Code);
        Assert.Equal(type, result.Error.Type);
        Assert.Null(_services.GetRequiredService<ICurrentUser>().Current);
        Assert.Null(_services.GetRequiredService<ICurrentServerUrl>().Current);
    }

    /// <summary>A loopback address with nothing listening on it.</summary>
    internal static string ClosedLoopbackUrl()
    {
        // Binding port 0 and stopping straight away yields a port that was free a moment ago and
        // now has nothing listening on it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}";
    }
}
