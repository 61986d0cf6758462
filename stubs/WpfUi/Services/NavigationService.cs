// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using Wpf.Ui.Abstractions;
using Wpf.Ui.Controls;

namespace Wpf.Ui;

public interface INavigationService
{
    /// <summary>Gives <paramref name="navigation"/> this service's page provider and navigates through it from now on.</summary>
    void SetNavigationControl(NavigationView navigation);

    NavigationView GetNavigationControl();

    /// <summary>Shows the page that the page provider resolves for <paramref name="pageType"/>.</summary>
    /// <returns><see langword="false"/> when the provider knows no such page.</returns>
    bool Navigate(Type pageType);
}

public class NavigationService : INavigationService
{
    private readonly INavigationViewPageProvider _pageProvider;
    private NavigationView? _navigation;

    public NavigationService(INavigationViewPageProvider pageProvider)
    {
        _pageProvider = pageProvider;
    }

    public void SetNavigationControl(NavigationView navigation)
    {
        _navigation = navigation;
        _navigation.SetPageProviderService(_pageProvider);
    }

    public NavigationView GetNavigationControl()
    {
        return _navigation ?? throw new InvalidOperationException("SetNavigationControl has not been called.");
    }

    public bool Navigate(Type pageType)
    {
        return GetNavigationControl().Navigate(pageType);
    }
}
