/*
 * Checks the update-check wiring that AddUpdateCheck registers, using a service provider built
 * without a host. Each test builds its own provider through Build, which supplies a do-nothing
 * application lifetime, a strong-reference messenger and a fake update service whose versions the
 * test picks, and reads the distribution URL from an in-memory configuration. The probe tests
 * resolve INetworkProbe and point it either at a loopback server or at an address the tests treat
 * as closed. The check test finds UpdateCheckService among the hosted services and watches the
 * messenger for UpdateAvailableMessage.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Infrastructure.Updates;
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Probing;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace SeldeVia.StrategyMonitor.Infrastructure.Tests;

public sealed class UpdateCheckTests
{
    /// <summary>
    /// Supplies everything the update-check services receive here: a lifetime whose tokens never
    /// fire, one messenger instance shared by the sender and the test, and the fake update service.
    /// The probe tests pass null for distributionUrl because they never run the check.
    /// </summary>
    private static ServiceProvider Build(string? distributionUrl, IUpdateService updates) =>
        new ServiceCollection()
            .AddLogging()
            .AddSingleton<IHostApplicationLifetime, NoLifetime>()
            .AddSingleton<IMessenger>(new StrongReferenceMessenger())
            .AddSingleton(updates)
            .AddUpdateCheck(new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string?> { ["DistributionUrl"] = distributionUrl })
                .Build())
            .BuildServiceProvider();

    /// <summary>
    /// Per row, 200 and 404 are both expected to count as reachable and 503 is not. The status code
    /// is appended to the server's first URL as the last path segment.
    /// </summary>
    [Theory]
    [InlineData(200, true)]
    [InlineData(404, true)]
    [InlineData(503, false)]
    public async Task Probe_counts_any_answer_below_500_as_reachable(int status, bool reachable)
    {
        // await using disposes in reverse order, so the provider declared below is disposed before
        // this server stops.
        await using var server = await Loopback.StartAsync();
        await using var services = Build(null, new FakeUpdates("1", "1"));

        var probe = services.GetRequiredService<INetworkProbe>();

        Assert.Equal(reachable, await probe.IsReachableAsync(new Uri($"{server.Urls.First()}/{status}")));
    }

    [Fact]
    public async Task Probe_reports_an_unreachable_host_as_false()
    {
        // No server is started here, and the closed loopback URL must yield false rather than
        // throw.
        await using var services = Build(null, new FakeUpdates("1", "1"));

        var probe = services.GetRequiredService<INetworkProbe>();

        Assert.False(await probe.IsReachableAsync(new Uri(SignInTests.ClosedLoopbackUrl())));
    }

    /// <summary>
    /// The columns are current, latest, reachable and sent. Going from 1.2.0 to 1.3.0 at a
    /// reachable URL sends a message. Equal versions, or an older latest (1.3.0 against 1.2.9),
    /// send nothing. A newer version also sends nothing when the distribution URL cannot be
    /// reached.
    /// </summary>
    [Theory]
    [InlineData("1.2.0", "1.3.0", true, true)]
    [InlineData("1.3.0", "1.3.0", true, false)]
    [InlineData("1.3.0", "1.2.9", true, false)]
    [InlineData("1.2.0", "1.3.0", false, false)]
    public async Task Check_sends_UpdateAvailableMessage_only_for_a_newer_version_at_a_reachable_distribution_url(
        string current, string latest, bool reachable, bool sent)
    {
        await using var server = await Loopback.StartAsync();
        // A reachable run points the distribution URL at the server's 200 path; the other run uses
        // the closed loopback URL.
        var url = reachable ? $"{server.Urls.First()}/200" : SignInTests.ClosedLoopbackUrl();
        await using var services = Build(url, new FakeUpdates(current, latest));
        var messages = new List<UpdateAvailableMessage>();
        // Subscribes before the check runs, with the test instance as recipient; the
        // strong-reference messenger keeps the handler registered for the whole test.
        services.GetRequiredService<IMessenger>().Register<UpdateAvailableMessage>(this, (_, m) => messages.Add(m));

        // Single fails the test unless exactly one UpdateCheckService is among the hosted
        // services.
        var check = services.GetServices<IHostedService>().OfType<UpdateCheckService>().Single();

        // CheckAsync's bool must match whether a message is expected. The messages must carry the
        // fake's latest version, e.g. ["1.3.0"] for the first row, or be empty.
        Assert.Equal(sent, await check.CheckAsync());
        Assert.Equal(sent ? [latest] : [], messages.Select(m => m.Info.LatestVersion));
    }

    /// <summary>Test double of the update service: an installed copy whose check reports the given versions.</summary>
    private sealed class FakeUpdates(string current, string latest) : IUpdateService
    {
        public string CurrentVersion => current;
        public bool IsInstalled => true;
        public bool HasPendingRestart => false;

        /// <summary>
        /// Reports the constructor's two versions, so the check's outcome depends only on how it
        /// compares them and on reachability.
        /// </summary>
        public Task<UpdateInfo> CheckForUpdatesAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(new UpdateInfo(current, latest, string.Empty, 0, new Uri("http://127.0.0.1/")));

        /// <summary>
        /// The download and apply members throw, so a check that went further than reading the
        /// versions would fail the test.
        /// </summary>
        public Task DownloadAsync(UpdateInfo info, IProgress<int>? progress = null, CancellationToken cancellationToken = default) =>
            throw new NotSupportedException();

        public void ApplyAndExit(UpdateInfo info, string[]? restartArgs = null) => throw new NotSupportedException();

        public void ApplyPendingAndExit(string[]? restartArgs = null) => throw new NotSupportedException();
    }

    /// <summary>
    /// A lifetime whose tokens are CancellationToken.None and so never signal, and whose
    /// StopApplication does nothing.
    /// </summary>
    private sealed class NoLifetime : IHostApplicationLifetime
    {
        public CancellationToken ApplicationStarted => CancellationToken.None;
        public CancellationToken ApplicationStopping => CancellationToken.None;
        public CancellationToken ApplicationStopped => CancellationToken.None;
        public void StopApplication() { }
    }
}
