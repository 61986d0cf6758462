// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using Microsoft.Extensions.DependencyInjection;
using Wpf.Ui.Abstractions;

namespace Wpf.Ui.DependencyInjection;

/// <summary>Resolves pages from the service provider, so a page exists when it is registered.</summary>
public class DependencyInjectionNavigationViewPageProvider : INavigationViewPageProvider
{
    private readonly IServiceProvider _serviceProvider;

    public DependencyInjectionNavigationViewPageProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public object? GetPage(Type pageType)
    {
        return _serviceProvider.GetService(pageType);
    }
}

public static class NavigationViewPageProviderServiceCollectionExtensions
{
    /// <summary>Registers <see cref="DependencyInjectionNavigationViewPageProvider"/> as the <see cref="INavigationViewPageProvider"/>.</summary>
    public static IServiceCollection AddNavigationViewPageProvider(this IServiceCollection services)
    {
        return services.AddSingleton<INavigationViewPageProvider, DependencyInjectionNavigationViewPageProvider>();
    }
}
