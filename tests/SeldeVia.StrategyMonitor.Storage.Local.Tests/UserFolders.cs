using System.Diagnostics;
using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

/// <summary>
/// Tests that touch user-settings.json, the symbol-mapping files or the monitored folders run here,
/// one at a time, in a <see cref="TempHome"/>.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class UserFolders : ICollectionFixture<TempHome>
{
    public const string Name = "user folders";

    public static string SettingsFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "StrategyMonitor");

    public static async Task Until(Func<bool> condition, int timeoutMs = 10_000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
            await Task.Delay(50);
        }
    }
}
