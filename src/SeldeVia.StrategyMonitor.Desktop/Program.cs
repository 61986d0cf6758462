using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.Views;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Infrastructure.Resources;
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;
using SeldeVia.StrategyMonitor.Notifications;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.StrategyMonitor.Storage;
using SeldeVia.StrategyMonitor.Updates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Velopack;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// 程式進入點:Velopack 掛鉤 → 編碼 → 由 appsettings.json 建立 Generic Host → 以 <see cref="App"/> 執行 WPF 並顯示殼層視窗。
/// </summary>
internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack 須最先執行;安裝後與更新後的首次啟動記入佇列,待主視窗載入後依序顯示。
        var startupDialogs = new StartupDialogQueue();
        VelopackApp.Build()
            .OnFirstRun(_ => startupDialogs.Enqueue(StartupDialogKind.InstallSuccess))
            .OnRestarted(_ => startupDialogs.Enqueue(StartupDialogKind.AfterUpdate))
            .Run();

        // 部位檔為 Big5(code page 950)。
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        // 內容根目錄為程式所在目錄:appsettings.json 與 logs 都在程式旁。
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.AddFileLogger().AddMessengerLogger();

        // 全程式唯一的訊息匯流排。
        IMessenger messenger = WeakReferenceMessenger.Default;
        builder.Services
            .AddSingleton(startupDialogs)
            .AddModules(builder.Configuration, messenger)
            .AddPresentationServices(messenger)
            .AddViews()
            // 殼層視窗為單一實體(MainViewModel 的 Quit 由根容器取得它),並註冊 IWindowService。
            .AddControls();
        // 明確指定 ViewModels 的註冊(MainViewModel 為單一實體);同名的 ControlsExtensions.AddViewModels 為暫時性註冊。
        ViewModelServiceExtensions.AddViewModels(builder.Services);

        builder.Build().Run();
    }

    /// <summary>
    /// 不含 WPF 型別的註冊:訊息匯流排、使用者設定與檔案監控、Strategy Center、通知與更新。
    /// </summary>
    internal static IServiceCollection AddModules(this IServiceCollection services, IConfiguration configuration, IMessenger messenger)
    {
        services
            .AddSingleton(messenger)
            .AddUserSettingsStorage()
            .AddFileMonitoringService()
            .AddTradingViewHistoryTradeReader()
            .AddStrategyCenter(configuration)
            .AddStrategyCenter();

        // 同一命名空間另有只註冊 LINE 的舊版 NotificationExtensions.AddNotifications,故明確指定。
        NotificationServiceExtensions.AddNotifications(services);

        return services
            .AddSquirrelUpdates(configuration)
            .AddUpdateCheck(configuration);
    }
}
