/*
 * Registers the sign-in manager and current-user holder as scoped services, so SignInManager fills
 * the same ICurrentUser instance that other consumers in its scope read.
 */
using SeldeVia.StrategyMonitor.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Identity;

public static class IdentityExtensions
{
    public static IServiceCollection AddStrategyMonitorIdentity(this IServiceCollection services)
    {
        services.AddScoped<ISignInManager, SignInManager>();
        services.AddScoped<ICurrentUser, CurrentUser>();

        return services;
    }
}
