/*
 * Carries out window commands on a window of the requested type. It reuses the first one already
 * open in the application and otherwise resolves a new one from the container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop;

public sealed class WindowService : IWindowService
{
    private IServiceProvider _serviceProvider;

    public WindowService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void Show<TWindow>() where TWindow : Window
    {
        GetRequiredWindow<TWindow>().Show();
    }

    public void Close<TWindow>() where TWindow : Window
    {
        GetRequiredWindow<TWindow>().Close();
    }

    public void Hide<TWindow>() where TWindow : Window
    {
        GetRequiredWindow<TWindow>().Hide();
    }

    public void SetWindowTitle<TWindow>(string title) where TWindow : Window
    {
        GetRequiredWindow<TWindow>().Title = title;
    }

    private TWindow GetRequiredWindow<TWindow>() where TWindow : Window
    {
        // When no window of the type is open, GetRequiredService throws if the type is
        // unregistered. A newly resolved window is acted on even by Close or Hide.
        return Application.Current.Windows.OfType<TWindow>().FirstOrDefault()
            ?? _serviceProvider.GetRequiredService<TWindow>();
    }

    public void Activate<TWindow>() where TWindow : Window
    {
        GetRequiredWindow<TWindow>().Activate();
    }
}
