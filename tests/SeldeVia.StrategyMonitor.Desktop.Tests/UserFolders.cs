using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// Tests that touch user-settings.json or the column settings run here, one at a time, in a
/// <see cref="TempHome"/>.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class UserFolders : ICollectionFixture<TempHome>
{
    public const string Name = "user folders";

    public static string SettingsFile => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "StrategyMonitor", "user-settings.json");

    public static void Remove(string file)
    {
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }

    public static string ColumnsFile => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SeldeVia.StrategyMonitor", "strategy-columns.json");
}
