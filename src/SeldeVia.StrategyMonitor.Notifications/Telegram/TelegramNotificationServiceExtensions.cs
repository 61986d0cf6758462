/*
 * Registers TelegramNotificationService as a typed HTTP client under INotificationService, which
 * puts it into NotificationManager's broadcast, and under ITelegramNotificationService, which
 * serves direct callers. Both registrations limit each request to five seconds.
 */
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Modules;
using System.Net.Http.Json;

namespace SeldeVia.StrategyMonitor.Notifications.Telegram;

public static class TelegramNotificationServiceExtensions
{
    public static IServiceCollection AddTelegramNotification(this IServiceCollection services)
    {
        services.AddHttpClient<INotificationService, TelegramNotificationService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });
        services.AddHttpClient<ITelegramNotificationService, TelegramNotificationService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });

        return services;
    }
}
