namespace SeldeVia.StrategyMonitor.Resources.Tests;

/// <summary>
/// The user settings file lives under HOME: every test here runs with HOME pointed at a temp
/// folder, one at a time, and HOME is restored afterwards.
/// </summary>
[CollectionDefinition(nameof(HomeFolderCollection), DisableParallelization = true)]
public sealed class HomeFolderCollection : ICollectionFixture<HomeFolder>;

public sealed class HomeFolder : IDisposable
{
    private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
    private readonly string _path = Directory.CreateTempSubdirectory("resources-tests-").FullName;

    public HomeFolder() => Environment.SetEnvironmentVariable("HOME", _path);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", _home);
        Directory.Delete(_path, recursive: true);
    }
}
