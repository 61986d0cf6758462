/*
 * Collects a monitor's name, directory, filters, behaviors, trigger mode, parser setup and
 * handlers through chained calls. Build then creates an event-based or a timer-based watcher and
 * applies them all. WatchingTo validates at call time. ParseAs must be called before Build, or
 * Build throws.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;
using SeldeVia.StrategyMonitor.Storage.Local.Enums;
using SeldeVia.StrategyMonitor.Storage.Local.Events;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class FileWatcherBuilder<TRawData> where TRawData : class, IRawData, new()
{
    private string _name = string.Empty;

    private string _targetDirectory = string.Empty;

    private readonly List<string> _filters = [];

    private RawDataParserBuilder<TRawData>? _parserBuilder;

    private FileWatcherBehavior _behaviors;

    private FileWatcherTriggerMode _mode;

    public FileWatcherBuilder<TRawData> BasedOn(FileWatcherTriggerMode mode)
    {
        _mode = mode;
        return this;
    }

    public FileWatcherBuilder<TRawData> WithName(string watcherName)
    {
        _name = watcherName;
        return this;
    }

    public FileWatcherBuilder<TRawData> WatchingTo(string targetDirectory)
    {
        // Checked when called, so a bad path throws here rather than in Build.
        if (!FileHelper.IsValidPathFormat(targetDirectory))
        {
            throw new InvalidOperationException("Invalid format path.");
        }

        _targetDirectory = targetDirectory;
        return this;
    }

    public FileWatcherBuilder<TRawData> WithFilter(string filter)
    {
        _filters.Add(filter);
        return this;
    }

    public FileWatcherBuilder<TRawData> ParseAs(Action<RawDataParserBuilder<TRawData>> configureParser)
    {
        // Each call starts a new parser builder, so only the last ParseAs configuration is used.
        _parserBuilder = new RawDataParserBuilder<TRawData>();
        configureParser(_parserBuilder);
        return this;
    }

    public FileWatcherBuilder<TRawData> HasBehaviors(FileWatcherBehavior behaviors)
    {
        // Flags are combined with OR, so repeated calls add behaviors and never remove any.
        _behaviors |= behaviors;
        return this;
    }

    private event EventHandler<RawDataEvent<TRawData>>? DataParsedHandler;

    private event EventHandler<WatcherExceptionEvent>? ExceptionHandler;

    public FileWatcherBuilder<TRawData> NotifyTo(EventHandler<RawDataEvent<TRawData>> handler)
    {
        // This is an assignment, so only the last handler given to NotifyTo is kept. Exception
        // handlers accumulate instead.
        DataParsedHandler = handler;

        return this;
    }

    public FileWatcherBuilder<TRawData> NotifyExceptionTo(EventHandler<WatcherExceptionEvent> handler)
    {
        ExceptionHandler += handler;

        return this;
    }

    public ILocalFileMonitor<TRawData> Build()
    {
        // The directory is created before the parser check, so it exists even if Build then
        // throws.
        FileHelper.CreateDirectoryIfNotExists(_targetDirectory);

        // Any mode other than Event, including one never set, gives the timer-based watcher.
        LocalFileMonitor<TRawData> watcher = _mode == FileWatcherTriggerMode.Event
            ? new EventBasedFileWatcher<TRawData>(_name)
            : new TimerBasedFileWatcher<TRawData>(_name);

        watcher.MonitoringDirectory = _targetDirectory;

        _filters.ForEach(f => watcher.Filters.Add(f));

        watcher.Behaviors = _behaviors;

        if (_parserBuilder is null)
        {
            throw new InvalidOperationException();
        }

        IRawDataParser<TRawData> parser = _parserBuilder.Build();

        watcher.AttachParser(parser);

        // If NotifyTo was never called, the null delegate adds no subscriber.
        watcher.NewRawData += DataParsedHandler;
        watcher.Exception += ExceptionHandler;

        return watcher;
    }
}
