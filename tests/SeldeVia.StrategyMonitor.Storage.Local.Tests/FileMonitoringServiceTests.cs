/*
 * Drives the file monitoring service end to end through a real service provider. Each test writes
 * user settings, then registers Inbox collectors on the messenger that the provider hands to the
 * service. It then starts the monitor and waits for domain events as files appear in the watched
 * folders. DisposeAsync stops the monitor before it disposes the provider. Put writes each file
 * through a rename, so a poll sees either the old content or the whole new content. The collection
 * attribute runs these tests one at a time in the temporary home.
 */
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Storage.Local.Events;
using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

/// <summary>
/// Joining this collection keeps these tests from running alongside the other folder-touching
/// tests, since the collection disables parallelization and shares one TempHome fixture.
/// </summary>
[Collection(UserFolders.Name)]
public sealed class FileMonitoringServiceTests : IAsyncLifetime
{
    /// <summary>
    /// Recipients registered on a strong-reference messenger stay alive as long as the messenger
    /// does, so no Inbox can be collected mid-test.
    /// </summary>
    private readonly IMessenger _messenger = new StrongReferenceMessenger();
    private readonly ServiceProvider _services;
    private readonly IUserSettingsStorageManager _settings;
    private readonly IFileMonitoringService _monitor;

    public FileMonitoringServiceTests()
    {
        // Position files are read as code page 950.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // AddSingleton(_messenger) registers the instance under IMessenger, because that is the
        // field's declared type.
        _services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(_messenger)
            .AddUserSettingsStorage()
            .AddFileMonitoringService()
            .BuildServiceProvider();
        _settings = _services.GetRequiredService<IUserSettingsStorageManager>();
        _monitor = _services.GetRequiredService<IFileMonitoringService>();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        // Stopping before disposing the provider ends any polling while the services it relies on
        // still exist.
        await _monitor.StopAsync();
        await _services.DisposeAsync();
    }

    /// <summary>
    /// Writes through a rename, so the polling monitor never reads a half-written file.
    /// </summary>
    private static void Put(string folder, string name, params string[] lines)
    {
        Directory.CreateDirectory(folder);
        // The temporary file lives outside the watched folder, so the half-written file is never
        // matched by a filter.
        var temp = Path.GetTempFileName();
        File.WriteAllLines(temp, lines);
        // With overwrite, Move replaces an existing file of the same name in one step.
        File.Move(temp, Path.Combine(folder, name), overwrite: true);
    }

    [Fact]
    public async Task Start_fills_missing_paths_with_the_defaults_and_stop_sends_stopped_once()
    {
        // Both platforms are enabled but no paths are given, so StartAsync has to fill both paths
        // with their defaults and save them. The other fields must be left as they were.
        _settings.Write(new UserSettings { Username = "amy", EnableMultiCharts = true, EnableXQ = true });
        var started = new Inbox<FileMonitorStartedDomainEvent>(_messenger);
        var stopped = new Inbox<FileMonitorStoppedDomainEvent>(_messenger);

        Assert.True((await _monitor.StartAsync()).IsSuccess);
        Assert.True(_monitor.IsStarted);

        var saved = _settings.Read().Value;
        Assert.Equal(@"C:\StrategyMonitor\MultiCharts", saved.MultiChartsPath);
        Assert.Equal(@"C:\StrategyMonitor\XQ", saved.XqPath);
        Assert.Equal("amy", saved.Username);
        // One started event per enabled platform, in the order MultiCharts then XQ, each carrying
        // its default folder.
        Assert.Equal(
            [("MultiCharts", @"C:\StrategyMonitor\MultiCharts"), ("XQ", @"C:\StrategyMonitor\XQ")],
            started.Items.Select(e => (e.MonitorName, e.MonitoringDirectory)));

        Assert.True((await _monitor.StopAsync()).IsSuccess);
        // A second StopAsync still succeeds. The stopped list below holding just two names shows
        // that it sent no further events.
        Assert.True((await _monitor.StopAsync()).IsSuccess);
        Assert.False(_monitor.IsStarted);
        Assert.Equal(["MultiCharts", "XQ"], stopped.Items.Select(e => e.MonitorName));
    }

    [Fact]
    public async Task Start_fails_when_no_platform_is_enabled()
    {
        // A path is set but neither Enable flag is, so StartAsync fails and publishes nothing.
        _settings.Write(new UserSettings { MultiChartsPath = @"C:\mc" });
        var started = new Inbox<FileMonitorStartedDomainEvent>(_messenger);

        Assert.True((await _monitor.StartAsync()).IsFailure);
        Assert.False(_monitor.IsStarted);
        Assert.Empty(started.Items);
    }

    [Fact]
    public async Task A_changed_position_file_sends_one_event_and_unchanged_content_sends_nothing()
    {
        // Each test watches its own folder, so files written by one test never reach another.
        _settings.Write(new UserSettings { EnableMultiCharts = true, MultiChartsPath = @"C:\mc-changes" });
        var changes = new Inbox<PositionFileChangedDomainEvent>(_messenger);
        await _monitor.StartAsync();

        // Only the newest line counts. TXF1 becomes TX-1, the price is 22012.5 and the position is
        // -2, so exactly one event is expected.
        string[] lines = ["2025-06-10 09:00:00,TXF1,22000,1", "2025-06-10 13:30:00,TXF1,22012.5,-2"];
        Put(@"C:\mc-changes", "Breakout.pos", lines);
        await UserFolders.Until(() => changes.Items.Count == 1);

        var change = changes.Items.Single();
        Assert.Equal("Breakout", change.FileName);
        Assert.Equal(-2, change.CurrentPosition);
        Assert.Equal(22012.5m, change.Price);
        Assert.Equal(new DateTime(2025, 6, 10, 13, 30, 0), change.DateTime);
        Assert.Equal("TX-1", change.Symbol);

        // Rewriting identical content must send nothing; the 1.5 second wait gives the poller time
        // to see the rewrite.
        Put(@"C:\mc-changes", "Breakout.pos", lines);
        await Task.Delay(1500);
        Assert.Single(changes.Items);

        // Two lines gained between polls: the newest is the current position.
        Put(@"C:\mc-changes", "Breakout.pos", [.. lines, "2025-06-10 13:40:00,TXF1,22020,1", "2025-06-10 13:45:00,TXF1,22030,0"]);
        // The two new lines yield one event, not two, so the count goes from 1 to 2 and carries
        // the last line's position, 0.
        await UserFolders.Until(() => changes.Items.Count == 2);
        Assert.Equal(0, changes.Items.Last().CurrentPosition);
    }

    [Fact]
    public async Task A_polling_monitor_with_two_filters_reads_the_files_of_each()
    {
        // A concurrent bag, because the notify callback can run on a polling thread.
        var read = new System.Collections.Concurrent.ConcurrentBag<string>();
        // Builds a watcher directly, without the service. Each WithFilter adds a pattern, and Time
        // mode makes it poll.
        using var monitor = new FileWatcherBuilder<MultiChartsPositionRawData>()
            .WithName("two filters")
            .WatchingTo(@"C:\mc-filters")
            .WithFilter("*.pos")
            .WithFilter("*.txt")
            .ParseAs(builder => builder.WithMapper(new MultiChartsPositionMapper()))
            .BasedOn(Enums.FileWatcherTriggerMode.Time)
            .NotifyTo((_, e) => read.Add(Path.GetFileName(e.Path)))
            .Build();
        // Both files exist before Start, so the first poll itself must pick them up.
        Put(@"C:\mc-filters", "A.pos", "2025-06-10 09:00:00,TXF1,22000,1");
        Put(@"C:\mc-filters", "B.txt", "2025-06-10 09:00:00,TXF1,22000,2");

        monitor.Start();

        // The test passes once both names are seen; the using declaration disposes the watcher
        // afterwards.
        await UserFolders.Until(() => read.Contains("A.pos") && read.Contains("B.txt"));
    }

    [Fact]
    public async Task A_bad_line_is_reported_and_the_other_files_go_on()
    {
        _settings.Write(new UserSettings { EnableMultiCharts = true, MultiChartsPath = @"C:\mc-bad" });
        var changes = new Inbox<PositionFileChangedDomainEvent>(_messenger);
        var errors = new Inbox<WatcherExceptionEvent>(_messenger);
        await _monitor.StartAsync();

        // "garbage" is one field with no valid row. It must come back as a WatcherExceptionEvent
        // carrying the line and the file's path, while Trend.pos is still processed.
        Put(@"C:\mc-bad", "Broken.pos", "garbage");
        // The symbol stays unchanged, as ToSymbol with root false gives for this format in
        // SymbolMappingTests.
        Put(@"C:\mc-bad", "Trend.pos", "2025-06-10 10:00:00,@BSD Jun25 00 @,101,3");

        await UserFolders.Until(() => changes.Items.Any() && errors.Items.Any(e => e.Line == "garbage"));
        Assert.EndsWith("Broken.pos", errors.Items.First(e => e.Line == "garbage").Path);
        Assert.Equal(("Trend", 3, "@BSD Jun25 00 @"), changes.Items.Select(e => (e.FileName, e.CurrentPosition, e.Symbol)).Single());
    }

    [Fact]
    public async Task An_execution_file_row_becomes_an_execution_event()
    {
        // A second provider, built over a weak-reference messenger, shows the execution path works
        // when recipients are held weakly. GC.KeepAlive at the end keeps the Inbox reachable until
        // the assertions are done.
        var messenger = new WeakReferenceMessenger();
        await using var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IMessenger>(messenger)
            .AddUserSettingsStorage()
            .AddFileMonitoringService()
            .BuildServiceProvider();
        var monitor = services.GetRequiredService<IFileMonitoringService>();
        // _settings belongs to the class provider but writes the same settings file, which this
        // second provider's monitor reads at start.
        _settings.Write(new UserSettings { EnableXQ = true, XqPath = @"C:\xq" });
        var executions = new Inbox<ExecutionFileChangedDomainEvent>(messenger);
        await monitor.StartAsync();

        // An eight-column row written in place rather than through Put. The symbol 2330.TW must
        // come out as 2330, the strategy as Breakout and the quantity as 2.
        File.WriteAllText(Path.Combine(@"C:\xq", "Orders.exc"), "2025-06-10 10:15:00,2330.TW,Breakout,Buy,2,601.5,590,620\n");
        await UserFolders.Until(() => !executions.Items.IsEmpty);

        var execution = executions.Items.First();
        Assert.Equal(("Orders", "Breakout", "2330", "Buy", 2m, 601.5m),
            (execution.FileName, execution.StrategyName, execution.Symbol, execution.TradeType, execution.Quantity, execution.Price));

        // Two executions written at once are both sent, and the first is not sent again.
        File.AppendAllText(Path.Combine(@"C:\xq", "Orders.exc"),
            "2025-06-10 10:20:00,2330.TW,Breakout,Sell,1,603,590,620\n2025-06-10 10:21:00,2330.TW,Trend,Buy,3,604,590,620\n");
        // Waiting for at least three and then pausing 500 ms lets any resend of the first row show
        // up before the exact list is checked.
        await UserFolders.Until(() => executions.Items.Count >= 3);
        await Task.Delay(500);
        Assert.Equal(["Breakout", "Breakout", "Trend"], executions.Items.Select(e => e.StrategyName));
        await monitor.StopAsync();
        GC.KeepAlive(executions);
    }
}
