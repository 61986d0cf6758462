/*
 * Registers background update checking: it binds UpdateOptions and adds the startup dialog queue,
 * a named HTTP client with a 10-second timeout, the network probe and the hosted
 * UpdateCheckService. The queue and the probe use TryAdd, so an earlier registration of either is
 * kept.
 */
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Probing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// 更新設定、啟動對話框佇列、網路探測與啟動後的背景更新檢查(需已註冊 IUpdateService 與 IMessenger)。
    /// </summary>
    public static IServiceCollection AddUpdateCheck(this IServiceCollection services, IConfiguration configuration)
    {
        // Configure runs after Bind, so the top-level DistributionUrl overwrites any value bound
        // from Updates, and sets null when that key is absent.
        services
            .AddOptions<UpdateOptions>()
            .Bind(configuration.GetSection(UpdateOptions.SectionName))
            // 與更新服務讀同一個頂層組態鍵。
            .Configure(options => options.DistributionUrl = configuration["DistributionUrl"]);

        // 已有佇列實例(例如啟動前已由安裝掛鉤填入)時保留它。
        services.TryAddSingleton<StartupDialogQueue>();
        // A consumer gets this 10-second timeout only by asking the factory for the client named
        // "HttpNetworkProbe".
        services.AddHttpClient(nameof(HttpNetworkProbe), client => client.Timeout = TimeSpan.FromSeconds(10));
        services.TryAddSingleton<INetworkProbe, HttpNetworkProbe>();
        services.AddHostedService<UpdateCheckService>();

        return services;
    }
}
