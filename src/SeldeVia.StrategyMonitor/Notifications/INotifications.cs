/*
 * Sends notification text either without naming a channel or through a caller-chosen
 * INotificationService type, each returning a Result.
 */
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Modules;

namespace SeldeVia.StrategyMonitor.Notifications;

public interface INotifications
{
    Task<Result> SendAsync(string content, CancellationToken cancellationToken = default);

    Task<Result> SendAsync<TService>(string content, CancellationToken cancellationToken = default)
        where TService : INotificationService;
}
