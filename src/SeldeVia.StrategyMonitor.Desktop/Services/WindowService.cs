/*
 * Shows, hides or activates a window resolved from the dependency-injection container by its type,
 * without modal blocking; repeated calls reach the same window only if the container returns the
 * same instance.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

internal sealed class WindowService : IWindowService
{
    private readonly IServiceProvider _serviceProvider;

    public WindowService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void HideWindow<TWindow>() where TWindow : Window
    {
        _serviceProvider.GetRequiredService<TWindow>().Hide();
    }

    public void ShowWindow<TWindow>() where TWindow : Window
    {
        _serviceProvider.GetRequiredService<TWindow>().Show();
    }

    public void ActivateWindow<TWindow>() where TWindow : Window
    {
        _serviceProvider.GetRequiredService<TWindow>().Activate();
    }
}
