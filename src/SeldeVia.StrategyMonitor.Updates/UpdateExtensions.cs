using SeldeVia.StrategyMonitor.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

#nullable enable
namespace SeldeVia.StrategyMonitor.Updates;

public static class UpdateExtensions
{
    /// <summary>新增更新模組的服務到指定的 <see cref="IServiceCollection"/> 中</summary>
    /// <param name="services">應用的 <see cref="IServiceCollection"/></param>
    /// <param name="configuration">組態設定</param>
    /// <returns>指定的 <see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddSquirrelUpdates(this IServiceCollection services, IConfiguration configuration)
    {
        // The value is read once at registration, so later configuration changes never reach the
        // service.
        var distributionUrl = configuration["DistributionUrl"];
        // A missing value throws only when IUpdateService is first resolved, not during
        // registration.
        // One instance serves both update contracts, so a release found by a check is the one the
        // later download and apply use.
        services.AddSingleton(provider => new VelopackUpdateService(
            distributionUrl ?? throw new InvalidOperationException("DistributionUrl is required")));
        services.AddSingleton<IUpdateService>(provider => provider.GetRequiredService<VelopackUpdateService>());
        services.AddSingleton<Modules.Abstractions.Updates.IUpdateService>(provider => provider.GetRequiredService<VelopackUpdateService>());
        return services;
    }
}
