/*
 * Watches a directory through a FileSystemWatcher for a LocalFileMonitor. The directory, filters
 * and started state all read and write the watcher itself. Each Changed event passes the file's
 * full path to the base class's TryParseFile.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;
using SeldeVia.StrategyMonitor.Storage.Local.Events;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class EventBasedFileWatcher<TRawData> : LocalFileMonitor<TRawData>
     where TRawData : class, IRawData, new()
{
    private readonly FileSystemWatcher _fileSystemWatcher;

    public EventBasedFileWatcher(string name)
        : base(name)
    {
        _fileSystemWatcher = new FileSystemWatcher();
        _fileSystemWatcher.Changed += OnFileChanged;
        // Stays off until Start, so the directory and filters can be set before any event fires.
        _fileSystemWatcher.EnableRaisingEvents = false;
    }

    public override string MonitoringDirectory
    {
        get => _fileSystemWatcher.Path;
        set => _fileSystemWatcher.Path = value;
    }

    public override ICollection<string> Filters => _fileSystemWatcher.Filters;

    public override bool Started
    {
        get => _fileSystemWatcher.EnableRaisingEvents;
        protected set => _fileSystemWatcher.EnableRaisingEvents = value;
    }

    public override void Start()
    {
        _fileSystemWatcher.EnableRaisingEvents = true;
    }
    public override void Stop()
    {
        // The base monitor's cache is cleared on every stop, not only on dispose.
        ClearCache();
        _fileSystemWatcher.EnableRaisingEvents = false;
    }

    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        if (e.ChangeType != WatcherChangeTypes.Changed)
        {
            return;
        }

        TryParseFile(e.FullPath);
    }

    public override void Dispose()
    {
        // Stop runs first, so raising is off and the cache is cleared before the handler is
        // unhooked and the watcher is disposed.
        Stop();

        _disposed = true;

        _fileSystemWatcher.Changed -= OnFileChanged;
        _fileSystemWatcher.Dispose();

        _parser = null;
    }
}
