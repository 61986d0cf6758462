/*
 * Registers TeamsWebhookService as a typed HTTP client under INotificationService, which feeds
 * NotificationManager's list, and under ITeamsNotificationService, which serves direct callers,
 * each with a 5-second request timeout.
 */
using SeldeVia.StrategyMonitor.Modules;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;

public static class TeamsNotificationExtensions
{
    public static IServiceCollection AddTeamsNotification(this IServiceCollection services)
    {
        services.AddHttpClient<INotificationService, TeamsWebhookService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });
        services.AddHttpClient<ITeamsNotificationService, TeamsWebhookService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(5);
        });

        return services;
    }
}
