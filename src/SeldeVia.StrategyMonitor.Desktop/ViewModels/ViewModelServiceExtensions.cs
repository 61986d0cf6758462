/*
 * Registers the view models with the dependency container: the main and login view models as
 * singletons shared for the app's lifetime, the rest as transients.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels
{
    public static class ViewModelServiceExtensions
    {
        public static IServiceCollection AddViewModels(this IServiceCollection services)
        {
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<LoginViewModel>();

            services.AddTransient<SystemSettingsViewModel>();
            services.AddTransient<UploadHistoryDialogViewModel>();
            services.AddTransient<UploadMetaDialogViewModel>();
            services.AddTransient<StrategyTransactionsViewModel>();
            // Transient, so each resolved editor gets its own default field values and its own
            // configured resource service.
            services.AddTransient<StrategyEditorViewModel>();

            return services;
        }
    }
}
