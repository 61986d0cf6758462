using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Domain;

/// <summary>
/// Watches the trading platforms' position and execution files.
/// </summary>
public interface IFileMonitoringService
{
    bool IsStarted { get; }

    Task<Result> StartAsync(CancellationToken cancellationToken = default);

    Task<Result> StopAsync(CancellationToken cancellationToken = default);
}
