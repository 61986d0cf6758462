/*
 * Registers the three channel services and one NotificationManager. The order of the three Add
 * calls sets the order of INotificationService registrations, and that order becomes the manager's
 * broadcast order: Line, then Telegram, then Teams.
 */
using SeldeVia.StrategyMonitor.Notifications.Line;
using SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;
using SeldeVia.StrategyMonitor.Notifications.Telegram;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Notifications;

public static class NotificationServiceExtensions
{
    public static IServiceCollection AddNotifications(this IServiceCollection services)
    {
        services.AddLineNotify();
        services.AddTelegramNotification();
        services.AddTeamsNotification();
        // Each interface below forwards to this concrete registration. Registering
        // NotificationManager directly under each interface would instead create three separate
        // singletons.
        services.AddSingleton<NotificationManager>();
        // Every INotifications type that a caller asks for resolves to the one manager.
        services.AddSingleton<INotifications>(provider => provider.GetRequiredService<NotificationManager>());
        services.AddSingleton<global::INotifications>(provider => provider.GetRequiredService<NotificationManager>());
        services.AddSingleton<Modules.INotifications>(provider => provider.GetRequiredService<NotificationManager>());

        return services;
    }
}
