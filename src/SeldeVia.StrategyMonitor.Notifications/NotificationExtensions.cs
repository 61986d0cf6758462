/*
 * Registers LineNotification as INotifications with a typed HttpClient whose base address and
 * timeout are fixed here.
 */
using SeldeVia.StrategyMonitor.Modules;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Notifications;

public static class NotificationExtensions
{
    public static IServiceCollection AddNotifications(this IServiceCollection services)
    {
        services.AddHttpClient<INotifications, LineNotification>(client =>
        {
            client.BaseAddress = BaseAddress;
            // A request over 10 seconds is cancelled, which SendAsync returns as a failed Result.
            client.Timeout = TimeSpan.FromSeconds(10);
        });

        return services;
    }

    private static readonly Uri BaseAddress = new("https://notify-api.line.me");
}
