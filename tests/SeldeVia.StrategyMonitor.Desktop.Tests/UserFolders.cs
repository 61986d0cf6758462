using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.Messaging;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// Tests that touch user-settings.json or the column settings run here, one at a time, with HOME
/// pointed at a temp folder that has the documents and local data folders of a home (on Linux the
/// special folders resolve to nothing while they are missing); XDG_DATA_HOME is cleared.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class UserFolders : ICollectionFixture<UserFolders.TempHome>
{
    public const string Name = "user folders";

    public sealed class TempHome : IDisposable
    {
        private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
        private readonly string? _dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public string Root { get; } = Directory.CreateTempSubdirectory("desktop-tests-").FullName;

        public TempHome()
        {
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.CreateDirectory(Path.Combine(Root, "Documents"));
            Directory.CreateDirectory(Path.Combine(Root, ".local", "share"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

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

/// <summary>
/// Collects every message of one type that the messenger delivers.
/// </summary>
public sealed class Inbox<T> where T : class
{
    public ConcurrentQueue<T> Items { get; } = new();

    public Inbox(IMessenger messenger) => messenger.Register<Inbox<T>, T>(this, (r, m) => r.Items.Enqueue(m));
}
