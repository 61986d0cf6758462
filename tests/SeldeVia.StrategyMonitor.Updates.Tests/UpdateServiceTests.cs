/*
 * Checks the update registration. The static constructor runs Velopack's startup once, as the
 * program does, and Provider registers updates from an in-memory DistributionUrl. Because the test
 * run is not an installed copy, the older contract returns Velopack's errors as failed results.
 * The newer contract instead reports itself not installed and lets the exceptions through.
 * ToUpdateInfo is checked on its own.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.SharedKernel;
using SeldeVia.StrategyMonitor.Updates;
using Velopack;
using Velopack.Exceptions;
using NewUpdateService = SeldeVia.StrategyMonitor.Modules.Abstractions.Updates.IUpdateService;
using OldUpdateService = SeldeVia.StrategyMonitor.Modules.IUpdateService;
using UpdateInfo = SeldeVia.StrategyMonitor.Modules.Abstractions.Updates.UpdateInfo;

namespace SeldeVia.StrategyMonitor.Updates.Tests;

/// <summary>
/// Runs as the program does: Velopack's start first, then the update registration from the
/// configuration. This test run is not an installed copy.
/// </summary>
public sealed class UpdateServiceTests
{
    private const string DistributionUrl = "http://127.0.0.1:9/releases";

    static UpdateServiceTests()
    {
        // Empty arguments keep the test host's arguments from being read as Velopack hooks, and
        // auto-apply is off so no update is applied at start.
        VelopackApp.Build().SetArgs([]).SetAutoApplyOnStartup(false).Run();
    }

    private static ServiceProvider Provider()
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["DistributionUrl"] = DistributionUrl })
            .Build();
        // AddSquirrelUpdates takes the update source from the DistributionUrl key.
        return new ServiceCollection().AddSquirrelUpdates(configuration).BuildServiceProvider();
    }

    [Fact]
    public void Both_contracts_resolve_to_one_instance()
    {
        using var provider = Provider();

        // One instance serves both contracts and repeated resolves, so state seen through one is
        // seen through the other.
        Assert.Same(provider.GetRequiredService<OldUpdateService>(), provider.GetRequiredService<NewUpdateService>());
        Assert.Same(provider.GetRequiredService<NewUpdateService>(), provider.GetRequiredService<NewUpdateService>());
    }

    [Fact]
    public async Task Older_contract_returns_Velopacks_refusal_as_a_failure_when_not_installed()
    {
        using var provider = Provider();
        var updates = provider.GetRequiredService<OldUpdateService>();

        var check = await updates.CheckNewReleaseAsync();
        var download = await updates.DownloadReleaseAsync();
        // The asset is made up; the apply error has to name Update.exe, which this run does not
        // have.
        var apply = updates.ApplyRelease(new VelopackAsset { Version = SemanticVersion.Parse("1.0.0"), FileName = "app-1.0.0-full.nupkg" });

        // All three failures carry ErrorType.Unexpected rather than an exception.
        Assert.All(new[] { check.Error, download.Error, apply.Error }, error => Assert.Equal(ErrorType.Unexpected, error.Type));
        Assert.Contains("not installed", check.Error.Message);
        Assert.Contains("not installed", download.Error.Message);
        Assert.Contains("Update.exe", apply.Error.Message);
    }

    [Fact]
    public async Task Newer_contract_reports_a_development_run_and_lets_Velopacks_refusal_through()
    {
        using var provider = Provider();
        var updates = provider.GetRequiredService<NewUpdateService>();
        // In argument order: empty current version, target 2.0.0, empty notes, size 0 and the
        // distribution URI.
        var info = new UpdateInfo("", "2.0.0", "", 0, new Uri(DistributionUrl));

        Assert.False(updates.IsInstalled);
        // Not installed means an empty version string and no pending restart.
        Assert.Equal(string.Empty, updates.CurrentVersion);
        Assert.False(updates.HasPendingRestart);
        await Assert.ThrowsAsync<NotInstalledException>(() => updates.CheckForUpdatesAsync());
        await Assert.ThrowsAsync<NotInstalledException>(() => updates.DownloadAsync(info));
        // Apply throws FileNotFoundException rather than NotInstalledException.
        Assert.Throws<FileNotFoundException>(() => updates.ApplyAndExit(info));
        // With nothing pending this must return without throwing or exiting.
        updates.ApplyPendingAndExit();
    }

    [Fact]
    public void A_release_maps_to_UpdateInfo()
    {
        var release = new Velopack.UpdateInfo(
            new VelopackAsset { Version = SemanticVersion.Parse("1.3.0"), NotesMarkdown = "# 新功能", Size = 4096 },
            false);

        // Maps the target version, notes and size from the release and takes the current version
        // and URL as given, so 1.2.0 becomes the current version and 1.3.0 the target.
        var info = VelopackUpdateService.ToUpdateInfo(release, "1.2.0", DistributionUrl);

        Assert.Equal(new UpdateInfo("1.2.0", "1.3.0", "# 新功能", 4096, new Uri(DistributionUrl)), info);
    }
}
