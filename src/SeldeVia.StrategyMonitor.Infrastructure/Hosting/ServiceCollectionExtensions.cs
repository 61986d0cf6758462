/*
 * Hooks a WPF application into the generic host. AddWpfApplication registers the shared WPF
 * context, the application singleton and the hosted service that runs it. AddWindow registers a
 * window and, when it implements IShellWindow, exposes that same window as the shell.
 */
using System.Windows;
using SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// 以 Generic Host 執行 WPF 應用程式 <typeparamref name="TApp"/>。
    /// </summary>
    public static IServiceCollection AddWpfApplication<TApp>(this IServiceCollection services)
        where TApp : Application
    {
        services.TryAddSingleton<WpfContext>();
        // Resolves the existing WpfContext singleton, so the interface and the concrete type share
        // one instance.
        services.TryAddSingleton<IWpfContext>(provider => provider.GetRequiredService<WpfContext>());
        services.AddSingleton<TApp>();
        services.AddHostedService<WpfHostedService<TApp>>();

        return services;
    }

    /// <summary>
    /// 註冊視窗;實作 <see cref="IShellWindow"/> 的視窗即為啟動時顯示的殼層視窗。
    /// </summary>
    public static IServiceCollection AddWindow<TWindow>(this IServiceCollection services)
        where TWindow : Window
    {
        services.AddScoped<TWindow>();
        if (typeof(IShellWindow).IsAssignableFrom(typeof(TWindow)))
        {
            // Casts the TWindow resolved from the same scope, so IShellWindow and TWindow give one
            // window per scope.
            services.AddScoped(provider => (IShellWindow)provider.GetRequiredService<TWindow>());
        }

        return services;
    }
}
