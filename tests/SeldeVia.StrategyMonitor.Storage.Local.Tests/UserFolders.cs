using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;

using CommunityToolkit.Mvvm.Messaging;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

/// <summary>
/// Tests that touch user-settings.json, the symbol-mapping files or the monitored folders run here,
/// one at a time, with HOME and the working directory pointed at a temp folder.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class UserFolders : ICollectionFixture<UserFolders.TempHome>
{
    public const string Name = "user folders";

    public sealed class TempHome : IDisposable
    {
        private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
        private readonly string _cwd = Environment.CurrentDirectory;

        public string Root { get; } = Directory.CreateTempSubdirectory("storage-tests-").FullName;

        public TempHome()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Environment.SetEnvironmentVariable("HOME", Root);
            // A drive-letter path such as C:\mc is a plain folder name here, made under this directory.
            Environment.CurrentDirectory = Root;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _cwd;
            Environment.SetEnvironmentVariable("HOME", _home);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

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

/// <summary>
/// Collects every message of one type that the messenger delivers.
/// </summary>
public sealed class Inbox<T> where T : class
{
    public ConcurrentQueue<T> Items { get; } = new();

    public Inbox(IMessenger messenger) => messenger.Register<Inbox<T>, T>(this, (r, m) => r.Items.Enqueue(m));
}
