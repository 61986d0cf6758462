namespace SeldeVia.StrategyMonitor.Tests;

/// <summary>
/// For the tests that touch the user's folders (user-settings.json, the symbol-mapping files, the
/// column settings, the monitored folders): HOME and the working directory point at a temp folder
/// that has the documents and local data folders of a home (on Linux the special folders resolve to
/// nothing while they are missing); XDG_DATA_HOME is cleared. All of it is restored afterwards.
/// </summary>
public sealed class TempHome : IDisposable
{
    private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
    private readonly string? _dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string _cwd = Environment.CurrentDirectory;

    public string Root { get; } = Directory.CreateTempSubdirectory("strategy-monitor-tests-").FullName;

    public TempHome()
    {
        Environment.SetEnvironmentVariable("HOME", Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Directory.CreateDirectory(Path.Combine(Root, "Documents"));
        Directory.CreateDirectory(Path.Combine(Root, ".local", "share"));
        // A drive-letter path such as C:\mc is a plain folder name here, made under this directory.
        Environment.CurrentDirectory = Root;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = _cwd;
        Environment.SetEnvironmentVariable("HOME", _home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
