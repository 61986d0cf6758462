/*
 * Monitors a directory by polling instead of file events. Start runs a background loop that, every
 * 500 ms, lists the files matching Filters and passes each one to the inherited TryParseFile.
 * Exceptions from a file go to RaiseExceptionEvent, and the loop goes on with the next file. Stop
 * cancels the loop and clears the inherited cache.
 */
using System.Collections.ObjectModel;

using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class TimerBasedFileWatcher<TRawData> : LocalFileMonitor<TRawData>
    where TRawData : class, IRawData, new()
{
    private CancellationTokenSource _cancellationTokenSource;

    public override string MonitoringDirectory { get; set; } = string.Empty;
    public override ICollection<string> Filters { get; } = new Collection<string>();

    public TimerBasedFileWatcher(string name) : base(name)
    {
    }

    public override bool Started { get; protected set; }
    public override void Dispose()
    {
        Stop();
        _disposed = true;
        _cancellationTokenSource?.Dispose();
        _parser   = null;
    }

    public override void Start()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        // The loop runs on the thread pool with the token taken here, so a later Stop cancels this
        // loop.
        Task.Run(() => ScanFilesTask(_cancellationTokenSource.Token));
        Started = true;
    }

    public override void Stop()
    {
        // Returning when not started lets Stop, and Dispose, which calls Stop, be called more than
        // once.
        if (!Started)
        {
            return ;
        }
        
        ClearCache();
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
        Started = false;
    }

    private async Task ScanFilesTask(CancellationToken cancellationToken)
    {
        do
        {
            // A missing directory ends the loop for good, not only for this pass. Started stays
            // true until Stop.
            if (!Directory.Exists(MonitoringDirectory))
            {
                break;
            }

            // Each filter is its own search pattern; a file that several match is read once.
            var files = Filters.SelectMany(filter => Directory.GetFiles(MonitoringDirectory, filter)).Distinct();
            foreach (var file in files)
            {
                try
                {
                    TryParseFile(file);
                }
                catch (Exception exception)
                {
                    RaiseExceptionEvent(this, exception, file, string.Empty);
                }
            }

            // Cancelling during the delay throws out of Task.Delay and ends the task. The while
            // check covers cancelling during a scan.
            await Task.Delay(500, cancellationToken);
        } while (cancellationToken.IsCancellationRequested == false);
    }
}
