/*
 * Registers the desktop windows, the window service, the view models and messaging with the
 * dependency-injection container, and each method returns the same collection so the calls can be
 * chained.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.Views;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop;

internal static class ControlsExtensions
{
    internal static IServiceCollection AddControls(this IServiceCollection services)
    {
        // There is one MainWindow for the whole app, while LoginWindow and the window service live
        // per scope.
        services.AddSingleton<MainWindow>();
        services.AddScoped<LoginWindow>();

        services.AddScoped<IWindowService, WindowService>();

        return services;
    }

    internal static IServiceCollection AddViewModels(this IServiceCollection services)
    {
        // These are transient, so each resolve builds a fresh view model, and SettingsViewModel
        // reads stored settings in its constructor every time.
        services.AddTransient<ViewModels.LoginViewModel>();
        services.AddTransient<ViewModels.MainViewModel>();
        services.AddTransient<ViewModels.Dialogs.SettingsViewModel>();
        services.AddTransient<ViewModels.Dialogs.StrategyEditorViewModel>();
        services.AddTransient<ViewModels.Dialogs.UploadMetaDialogViewModel>();
        services.AddTransient<ViewModels.Dialogs.UploadHistoryDialogViewModel>();
        services.AddTransient<ViewModels.Dialogs.StrategyTransactionsViewModel>();

        return services;
    }

    internal static IServiceCollection AddMessenger(this IServiceCollection services)
    {
        services.AddSingleton<WeakReferenceMessenger>();
        // IMessenger forwards to the registered WeakReferenceMessenger, so both types resolve to
        // one shared instance.
        services.AddSingleton<IMessenger>(provider => provider.GetRequiredService<WeakReferenceMessenger>());
        // The factory runs on first resolve, so Application.Current must exist by then.
        services.AddSingleton(_ => System.Windows.Application.Current.Dispatcher);

        return services;
    }
}
