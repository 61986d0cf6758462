/*
 * Starts and stops two file monitors according to user settings. MultiCharts position files
 * (*.pos) are polled on a timer, and XQ execution files (*.exc) are watched through file events.
 * Each parsed row is turned into a domain event and sent through the messenger. A monitor is built
 * on its first start, and an empty path in settings is replaced by a default directory that is
 * written back to user settings. Stopping disposes the monitor and clears its field, so the next
 * start builds a new one. Monitor exceptions are logged and forwarded.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;
using SeldeVia.StrategyMonitor.Storage.Local.Enums;
using SeldeVia.StrategyMonitor.Storage.Local.Events;

using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Storage.Local;

internal sealed class FileMonitoringService : IFileMonitoringService
{
    private static class DefaultDirectories
    {
        /// <summary>
        /// Used only when the matching path in user settings is empty.
        /// </summary>
        public const string MultiCharts = @"C:\StrategyMonitor\MultiCharts";
        public const string XQ = @"C:\StrategyMonitor\XQ";
    }

    private ILogger<FileMonitoringService> _logger;
    private IUserSettingsStorageManager _userSettings;
    private IMessenger _messenger;

    public FileMonitoringService(ILogger<FileMonitoringService> logger, IUserSettingsStorageManager userSettings, IMessenger messenger)
    {
        _logger = logger;
        _userSettings = userSettings;
        _messenger = messenger;
    }

    /// <summary>
    /// Null until the first start, and null again after each stop.
    /// </summary>
    private ILocalFileMonitor<MultiChartsPositionRawData>? _multiChartsPositionFileMonitor;

    private ILocalFileMonitor<XQTransactionRawData>? _xqExecutionMonitor;

    /// <summary>
    /// Reflects only the MultiCharts monitor. With only XQ enabled, this stays false while XQ runs.
    /// </summary>
    public bool IsStarted => _multiChartsPositionFileMonitor?.Started ?? false;

    public async Task<Result> StartAsync(CancellationToken cancellationToken = default)
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        if (!settings.EnableMultiCharts && !settings.EnableXQ)
        {
            return Result.Failure(SharedKernel.Error.Invalid("未啟用任何監控服務"));
        }

        if (settings.EnableMultiCharts)
        {
            StartMultiCharts(settings);
        }

        if (settings.EnableXQ)
        {
            // Re-read, so that a default MultiCharts path written just above is kept when XQ
            // writes back its own default.
            StartXQ(_userSettings.Read().ValueOrDefault ?? settings);
        }

        // The work is synchronous, and cancellationToken is never read. The Task only fits the
        // async signature.
        return await Task.FromResult(Result.Success);
    }

    private Result StartMultiCharts(UserSettings settings)
    {
        if (string.IsNullOrEmpty(settings.MultiChartsPath))
        {
            // The defaulted settings are written back before the monitor is built. The monitor
            // then watches the same directory the stored settings name.
            settings = settings with
            {
                MultiChartsPath = DefaultDirectories.MultiCharts
            };

            _userSettings.Write(settings);

            _logger.LogInformation("MultiCharts path was not set. Using default path: {Path}", DefaultDirectories.MultiCharts);
        }

        // Settings apply only when the monitor is built. A later path change takes effect only
        // after a stop clears this field. WatchingTo throws InvalidOperationException out of
        // StartAsync for a path that is not drive-letter absolute.
        if (_multiChartsPositionFileMonitor is null)
        {
            // Position files (*.pos) are polled on a timer; only the last line matters, as the
            // handler reads the last parsed row.
            _multiChartsPositionFileMonitor = new FileWatcherBuilder<MultiChartsPositionRawData>()
               .WithName("MultiCharts")
               .WatchingTo(settings.MultiChartsPath)
               .WithFilter("*.pos")
               .HasBehaviors(FileWatcherBehavior.RememberLastLine)
               .ParseAs(builder => builder.WithMapper(new MultiChartsPositionMapper()))
               .BasedOn(FileWatcherTriggerMode.Time)
               .NotifyTo(HandleMultiChartsPositionChanged)
               .NotifyExceptionTo(HandleException)
               .Build();
        }

        _logger.LogInformation("Starting FileMonitoringService... {Name}", _multiChartsPositionFileMonitor.Name);

        // If the monitor already exists, Start is called on the same instance and another started
        // event is sent.
        _multiChartsPositionFileMonitor.Start();

        _ = _messenger.Send(new FileMonitorStartedDomainEvent()
        {
            MonitorName = _multiChartsPositionFileMonitor.Name,
            MonitoringDirectory = _multiChartsPositionFileMonitor.MonitoringDirectory,
        });

        return Result.Success;
    }

    private Result StartXQ(UserSettings settings)
    {
        if (string.IsNullOrEmpty(settings.XqPath))
        {
            settings = settings with
            {
                XqPath = DefaultDirectories.XQ
            };

            _userSettings.Write(settings);

            _logger.LogInformation("XQ path was not set. Using default path: {Path}", DefaultDirectories.XQ);
        }

        if (_xqExecutionMonitor is null)
        {
            _xqExecutionMonitor = new FileWatcherBuilder<XQTransactionRawData>()
               .WithName("XQ")
               .WatchingTo(settings.XqPath)
               .WithFilter("*.exc")
               .HasBehaviors(FileWatcherBehavior.RememberLastLine)
               .ParseAs(builder => builder.WithMapper(new XQTransactionMapper()))
               .BasedOn(FileWatcherTriggerMode.Event)
               .NotifyTo(HandleXQTransactionChanged)
               .NotifyExceptionTo(HandleException)
               .Build();
        }

        _logger.LogInformation("Starting FileMonitoringService... {Name}", _xqExecutionMonitor.Name);

        _xqExecutionMonitor.Start();

        _ = _messenger.Send(new FileMonitorStartedDomainEvent()
        {
            MonitorName = _xqExecutionMonitor.Name,
            MonitoringDirectory = _xqExecutionMonitor.MonitoringDirectory,
        });

        return Result.Success;
    }

    /// <summary>
    /// Both stops always run. A failed Result from either one is ignored, and Success is returned.
    /// </summary>
    public async Task<Result> StopAsync(CancellationToken cancellationToken = default)
    {
        StopMultiCharts();
        StopXQ();

        return await Task.FromResult(Result.Success);
    }

    private Result StopMultiCharts()
    {
        // A monitor that is missing or not started gives a failed Result, and StopAsync ignores
        // it.
        if (_multiChartsPositionFileMonitor is null || !_multiChartsPositionFileMonitor.Started)
        {
            return Result.Failure(SharedKernel.Error.Invalid("File monitor is not started."));
        }

        _logger.LogInformation("Stopping FileMonitoringService... {Name}", _multiChartsPositionFileMonitor.Name);

        _multiChartsPositionFileMonitor.Stop();
        _multiChartsPositionFileMonitor.Dispose();

        _ = _messenger.Send(new FileMonitorStoppedDomainEvent()
        {
            MonitorName = _multiChartsPositionFileMonitor.Name,
            MonitoringDirectory = _multiChartsPositionFileMonitor.MonitoringDirectory,
        });

        // Cleared after the stopped event is sent, so the next start rebuilds the monitor from
        // current settings.
        _multiChartsPositionFileMonitor = null;

        return Result.Success;
    }

    private Result StopXQ()
    {
        if (_xqExecutionMonitor is null || !_xqExecutionMonitor.Started)
        {
            return Result.Failure(SharedKernel.Error.Invalid("File monitor is not started."));
        }

        _logger.LogInformation("Stopping FileMonitoringService... {Name}", _xqExecutionMonitor.Name);

        _xqExecutionMonitor.Stop();
        _xqExecutionMonitor.Dispose();

        _ = _messenger.Send(new FileMonitorStoppedDomainEvent()
        {
            MonitorName = _xqExecutionMonitor.Name,
            MonitoringDirectory = _xqExecutionMonitor.MonitoringDirectory,
        });

        _xqExecutionMonitor = null;

        return Result.Success;
    }

    private void HandleException(object? sender, WatcherExceptionEvent e)
    {
        _logger.LogError(e.Exception, "Exception occurred in file monitor. File: {Name}", e.Path);

        // The exception event itself goes to messenger recipients unchanged.
        _ = _messenger.Send(e);
    }

    private void HandleMultiChartsPositionChanged(object? sender, RawDataEvent<MultiChartsPositionRawData> e)
    {
        // The newest of the rows read is the current position. Last() throws if the event carries
        // no rows.
        MultiChartsPositionRawData data = e.RawData.Last();
        // Passing false asks the strategies for the full mapped symbol rather than its root.
        string symbol = MultiChartsSymbolMapper.ToSymbol(data.Symbol, false);

        // int, DateTime and decimal parsing use the current culture. A malformed value throws out
        // of the handler, and no event is sent for that change.
        _ = _messenger.Send(new PositionFileChangedDomainEvent()
        {
            FileName = Path.GetFileNameWithoutExtension(e.Path),
            FilePath = e.Path,
            LastWroteAt = e.LastWriteTime,
            CurrentPosition = int.Parse(data.NetPosition),
            DateTime = DateTime.Parse(data.DateTime),
            Symbol = symbol,
            Price = decimal.Parse(data.Price)
        });

        _logger.LogInformation("Position file changed. {FilePath} {Symbol} {Position} {Price}", e.Path, symbol, data.NetPosition, data.Price);
    }

    private void HandleXQTransactionChanged(object? sender, RawDataEvent<XQTransactionRawData> e)
    {
        // Sends one event per row, in file order. If a row fails to parse, the rows before it have
        // already been sent and the rest are skipped.
        foreach (XQTransactionRawData transaction in e.RawData)
        {
            // Drops everything from the first '.' on, so "ABC.TW" becomes "ABC". A symbol with no
            // dot is kept whole.
            string symbol = transaction.Symbol.Split('.')[0];
            _ = _messenger.Send(new ExecutionFileChangedDomainEvent()
            {
                FileName = Path.GetFileNameWithoutExtension(e.Path),
                FilePath = e.Path,
                LastWroteAt = e.LastWriteTime,
                DateTime = DateTime.Parse(transaction.DateTime),
                Symbol = symbol,
                TradeType = transaction.TradeType,
                Quantity = decimal.Parse(transaction.Quantity),
                Price = decimal.Parse(transaction.Price),
                StrategyName = transaction.StrategyId
            });

            _logger.LogInformation("Execution file changed. {FilePath} {Symbol} {TradeType} {Quantity} {Price}", e.Path, symbol, transaction.TradeType, transaction.Quantity, transaction.Price);
        }
    }
}
