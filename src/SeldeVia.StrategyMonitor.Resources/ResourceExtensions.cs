/*
 * Registers the strategy center clients: a scoped SignalR service, and a typed HTTP client for
 * IResourceService with a 10-second timeout whose requests pass through
 * DebuggingHttpMessageHandler.
 */
using SeldeVia.StrategyMonitor.Resources.HttpHandlers;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace SeldeVia.StrategyMonitor.Resources;

public static class ResourceExtensions
{
    public static IServiceCollection AddStrategyCenter(this IServiceCollection services)
    {
        services.AddScoped<DebuggingHttpMessageHandler>();

        services.AddScoped<ISignalRService, SignalRService>();
        services.AddHttpClient<IResourceService, ResourceService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(10);
        })
        .AddHttpMessageHandler<DebuggingHttpMessageHandler>();

        return services;
    }
}
