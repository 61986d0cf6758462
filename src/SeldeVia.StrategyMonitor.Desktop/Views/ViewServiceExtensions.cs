/*
 * Registers every window and dialog class with the service collection and returns it for chaining.
 * Dialogs are transient because a closed WPF window cannot be shown again, so each resolve must
 * give a new instance.
 */
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop.Views;

public static class ViewServiceExtensions
{
    public static IServiceCollection AddViews(this IServiceCollection services)
    {
        // MainWindow and LoginWindow are singleton for avoid open multiple window,
        services.AddSingleton<MainWindow>();
        services.AddSingleton<LoginWindow>();

        // Dialogs are transients
        services.AddTransient<SystemSettingsDialog>();
        services.AddTransient<UploadHistoryDialog>();
        services.AddTransient<UploadMetaDialog>();
        services.AddTransient<StrategyTransactionsDialog>();
        services.AddTransient<StrategyEditorDialog>();

        return services;
    }
}
