/*
 * Registers the desktop presentation layer in the container: the WPF application and its host, the
 * main window and its view model, each navigation page paired with its view model, and the
 * sign-in, dialog, column-settings, startup-dialog, navigation, content-dialog and snackbar
 * services. The caller's messenger is registered as a singleton, so every consumer shares that one
 * instance. Pages, their view models, the main window and the navigation services are scoped,
 * while the column settings dialog and its view model are transient and built fresh on each
 * resolve.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.Startup;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Identity;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.Views.Pages;
using SeldeVia.StrategyMonitor.Infrastructure.Hosting;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using Microsoft.Extensions.DependencyInjection;
using Wpf.Ui;
using Wpf.Ui.Abstractions;
using Wpf.Ui.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// 桌面展現層服務註冊擴充方法,集中管理 WPF 視窗、視圖模型與相關展現服務的 DI 註冊。
/// </summary>
internal static class ServiceCollectionExtensions
{
    /// <summary>
    /// 將 WPF 主視窗、視圖模型與相關展現服務註冊至服務集合。
    /// </summary>
    /// <param name="services">服務集合。</param>
    /// <param name="messenger">全域訊息匯流排,以 <c>IMessenger</c> 型別暴露以解耦。</param>
    /// <returns>原始服務集合,以便串接呼叫。</returns>
    /// <exception cref="ArgumentNullException"><paramref name="messenger"/> 為 <see langword="null"/>。</exception>
    internal static IServiceCollection AddPresentationServices(
        this IServiceCollection services,
        IMessenger messenger)
    {
        // Checked before any registration, so a null messenger throws while the collection is
        // still unchanged.
        ArgumentNullException.ThrowIfNull(messenger);

        // Adds App as a singleton, the shared WPF context, and a hosted service that runs App
        // inside the generic host.
        services.AddWpfApplication<App>();
        // Registers MainWindow as scoped; AddWindow also maps it to IShellWindow when it
        // implements that interface, making it the window shown at startup.
        services.AddWindow<MainWindow>();
        // Scoped like MainWindow, so one scope yields one instance of each.
        services.AddScoped<MainWindowViewModel>();

        // The chain works because AddPage returns the same collection. The generic argument of
        // AddSingleton(messenger) is inferred from the parameter's static type, so the instance is
        // registered under IMessenger.
        return services
            .AddPage<HomePage, HomePageViewModel>()
            .AddPage<StrategiesPage, StrategiesPageViewModel>()
            .AddPage<SettingsPage, SettingsPageViewModel>()
            .AddPage<InfoPage, InfoPageViewModel>()
            .AddPage<SignInPage, SignInViewModel>()
            .AddSingleton<ISignInManager, SignInManager>()
            .AddSingleton<GlobalExceptionHandler>()
            .AddSingleton<IDialogService, DialogService>()
            .AddSingleton<IColumnSettingsService, ColumnSettingsService>()
            .AddTransient<ColumnSettingsDialog>()
            .AddTransient<ColumnSettingsDialogViewModel>()
            .AddSingleton<IStartupDialogCoordinator, StartupDialogCoordinator>()
            .AddSingleton(messenger)
            .AddScoped<INavigationService, NavigationService>()
            .AddScoped<INavigationViewPageProvider, DependencyInjectionNavigationViewPageProvider>()
            .AddSingleton<IContentDialogService, ContentDialogService>()
            .AddScoped<ISnackbarService, SnackbarService>();
    }

    /// <summary>
    /// 註冊指定的頁面與其對應的視圖模型,以便後續於導覽時可由 DI 解析。
    /// </summary>
    /// <typeparam name="TPage">頁面型別。</typeparam>
    /// <typeparam name="TViewModel">視圖模型型別。</typeparam>
    /// <param name="services">服務集合。</param>
    /// <returns>原始服務集合,以便串接呼叫。</returns>
    private static IServiceCollection AddPage<TPage, TViewModel>(
        this IServiceCollection services)
        where TPage : class
        where TViewModel : class
    {
        // Both are scoped, so resolving a page again in the same scope returns the same page and
        // view model instead of new ones.
        return services.AddScoped<TPage>().AddScoped<TViewModel>();
    }
}
