/*
 * Registers LineNotificationService as a typed HTTP client twice, each with a 5-second timeout.
 * The INotificationService registration puts it into NotificationManager's list, and the
 * ILineNotificationService registration serves direct callers.
 */
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Modules;

namespace SeldeVia.StrategyMonitor.Notifications.Line;

public static class LineNotifyServiceExtensions
{
    public static IServiceCollection AddLineNotify(this IServiceCollection services)
    {
        services.AddHttpClient<INotificationService, LineNotificationService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });
        services.AddHttpClient<ILineNotificationService, LineNotificationService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });
        return services;
    }
}
