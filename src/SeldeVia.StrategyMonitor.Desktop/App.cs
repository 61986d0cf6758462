using System.Windows;
using SeldeVia.StrategyMonitor.Desktop;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// WPF 應用程式進入點。負責將全域例外處理器掛載至應用程式生命週期。
/// </summary>
public sealed partial class App
{
    /// <summary>
    /// 全域例外攔截器，於啟動時附加至當前應用程式。
    /// </summary>
    private readonly GlobalExceptionHandler _globalExceptionHandler;

    /// <summary>
    /// 日誌記錄器，用於記錄啟動生命週期事件。
    /// </summary>
    private readonly ILogger<App> _logger;

    /// <summary>
    /// 初始化 <see cref="App"/> 類別的新執行個體（透過 DI 注入）。
    /// </summary>
    /// <param name="globalExceptionHandler">全域例外處理器。</param>
    /// <param name="logger">日誌記錄器。</param>
    public App(GlobalExceptionHandler globalExceptionHandler, ILogger<App> logger)
    {
        _globalExceptionHandler = globalExceptionHandler;
        _logger = logger;

        // Both fields are assigned before InitializeComponent, so anything that markup loading
        // triggers already sees the injected handler and logger.
        InitializeComponent();
    }

    /// <summary>
    /// 處理應用程式啟動事件。附加全域例外處理器。
    /// </summary>
    /// <param name="e">啟動事件參數。</param>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Attach runs only once startup begins, so exceptions thrown before this point skip these
        // handlers. Repeat calls to Attach are ignored, so each handler is subscribed at most
        // once.
        _globalExceptionHandler.Attach(this);
        _logger.LogInformation("應用程式啟動,全域例外處理器已附加。");
    }
}
