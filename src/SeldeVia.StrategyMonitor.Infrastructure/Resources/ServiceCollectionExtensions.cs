/*
 * Binds options from the StrategyCenter section, shares one current user, token provider and
 * server URL as singletons, and builds a typed HTTP client whose requests pass through
 * AuthorizationHandler.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddStrategyCenter(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services
            .AddOptions<StrategyCenterOptions>()
            .Bind(configuration.GetSection(StrategyCenterOptions.SectionName));

        services.AddSingleton<ICurrentUser, CurrentUser>();
        services.AddSingleton<IAccessTokenProvider, SessionAccessTokenProvider>();
        services.AddSingleton<ICurrentServerUrl, CurrentServerUrl>();
        // It is transient because the HTTP client factory needs a new handler instance each time
        // it builds a handler pipeline.
        services.AddTransient<AuthorizationHandler>();

        services
            .AddHttpClient<IStrategyCenterClient, StrategyCenterClient>(client =>
                client.Timeout = TimeSpan.FromSeconds(30))
            .AddHttpMessageHandler<AuthorizationHandler>();

        return services;
    }
}
