/*
 * Fans one message out to every injected INotificationService that reports itself enabled, or
 * sends through a single service chosen by type. The list holds whatever the AddHttpClient calls
 * registered under INotificationService. A broadcast awaits each service in turn, logs each
 * failure and still reports success. A targeted send returns that service's own result.
 */
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Notifications;

internal sealed class NotificationManager(
    ILogger<NotificationManager> _logger,
    IEnumerable<INotificationService> _services
) : INotifications, global::INotifications, Modules.INotifications
{
    public async Task<Result> SendAsync(string content, CancellationToken cancellationToken = default)
    {
        // Services run one after another in registration order, so a slow channel delays the rest,
        // each up to its 5-second timeout.
        foreach (var service in _services)
        {
            if (service.IsEnabled())
            {
                var result = await service.SendAsync(content, cancellationToken);
                if (result.IsFailure)
                {
                    _logger.LogError("{Message}", result.Error.Message);
                }
            }
        }

        // Success even when every channel failed or none was enabled; those outcomes appear only
        // in the log.
        return Result.Success;
    }

    public async Task<Result> SendAsync<TService>(
        string content,
        CancellationToken cancellationToken = default
    )
        where TService : INotificationService
    {
        // TService may be an interface, so SendAsync<ITelegramNotificationService> picks the first
        // entry implementing it. If several match, later ones are ignored.
        var service = _services.OfType<TService>().FirstOrDefault();

        if (service is null)
        {
            var error = Error.Unexpected($"Service {typeof(TService).Name} is not found.");
            _logger.LogError("{Message}", error.Message);
            return Result.Failure(error);
        }

        // A disabled or unconfigured service is a failure, so callers can tell skipped from sent.
        if (service.IsEnabled())
        {
            return await service.SendAsync(content, cancellationToken);
        }
        return Result.Failure(Error.Invalid($"Service {typeof(TService).Name} is off or has no credentials."));
    }
}
