/*
 * Logs unhandled exceptions from the WPF dispatcher, the AppDomain and unobserved tasks, and for
 * the first two also shows a modal error dialog that names the log folder. Attach subscribes all
 * three events once and sets _attached, and Dispose removes them only while that flag is set. Both
 * dialog paths end in ShowFatalErrorDialog.
 */
using System.IO;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// 負責攔截應用程式內未被處理的例外,以避免應用程式無明確說明地閃退。
/// </summary>
public sealed class GlobalExceptionHandler : IDisposable
{
    private readonly ILogger<GlobalExceptionHandler> _logger;
    private readonly string _logsPath;
    /// <summary>
    /// Stops the handlers from being subscribed twice, and stops Dispose from unsubscribing when
    /// nothing was attached.
    /// </summary>
    private bool _attached;
    private bool _disposed;

    /// <summary>
    /// 初始化 <see cref="GlobalExceptionHandler"/> 類別的新執行個體。
    /// </summary>
    /// <param name="logger">日誌記錄器。</param>
    /// <param name="hostEnvironment">主機環境,用於決定記錄檔存放目錄。</param>
    public GlobalExceptionHandler(
        ILogger<GlobalExceptionHandler> logger,
        IHostEnvironment hostEnvironment)
    {
        _logger = logger;
        // Only placed in the dialog text; this class never creates or writes to the folder.
        _logsPath = Path.Combine(hostEnvironment.ContentRootPath, "logs");
    }

    /// <summary>
    /// 將全域例外事件掛載至指定應用程式。
    /// </summary>
    /// <param name="application">要攔截例外的應用程式實例。</param>
    /// <exception cref="ArgumentNullException"><paramref name="application"/> 為 <see langword="null"/>。</exception>
    public void Attach(System.Windows.Application application)
    {
        ArgumentNullException.ThrowIfNull(application);

        // A second call, even with another application, returns here without subscribing again.
        if (_attached)
        {
            return;
        }

        application.DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

        _attached = true;
        _logger.LogDebug("{Handler} 已附加至 {ApplicationName}。", nameof(GlobalExceptionHandler), application.GetType().FullName);
    }

    /// <summary>
    /// 處理 UI 執行緒未捕捉的例外。
    /// </summary>
    /// <param name="sender">事件來源。</param>
    /// <param name="e">例外事件參數。</param>
    private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        _logger.LogCritical(e.Exception, "UI 執行緒未攔截例外 (Sender={SenderType})。", sender?.GetType().FullName ?? "Unknown");
        // e.Handled stays false, so once the dialog closes the exception goes on as unhandled.
        ShowFatalErrorDialog(e.Exception);
    }

    /// <summary>
    /// 處理 AppDomain 未攔截的例外。
    /// </summary>
    /// <param name="sender">事件來源。</param>
    /// <param name="e">例外事件參數。</param>
    private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed object and may not be an Exception; the cast then gives null,
        // which ShowFatalErrorDialog ignores.
        var exception = e.ExceptionObject as Exception;
        _logger.LogCritical(exception, "AppDomain 未攔截例外 (Terminating={IsTerminating}, Sender={SenderType})。", e.IsTerminating, sender?.GetType().FullName ?? "Unknown");

        // AppDomain 例外發生時 UI thread 狀態未知,仍嘗試以 Dispatcher 呼叫顯示對話框
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        // This event can fire on any thread, so the dialog is queued on the UI dispatcher rather
        // than shown here. It is skipped if there is no application or shutdown has begun, and
        // BeginInvoke does not wait for the dialog.
        if (dispatcher is not null && !dispatcher.HasShutdownStarted)
        {
            dispatcher.BeginInvoke(() => ShowFatalErrorDialog(exception));
        }
    }

    /// <summary>
    /// 處理 Task 未觀察到的例外。
    /// </summary>
    /// <param name="sender">事件來源。</param>
    /// <param name="e">例外事件參數。</param>
    private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        _logger.LogCritical(e.Exception, "Task 未觀察到例外 (Sender={SenderType})。", sender?.GetType().FullName ?? "Unknown");
        // Marks the exception as observed, so the scheduler treats it as handled; no dialog is
        // shown for this source.
        e.SetObserved();
    }

    /// <summary>
    /// 顯示明確致命錯誤對話框,告知使用者應用程式即將關閉並指出記錄檔路徑。
    /// </summary>
    /// <param name="exception">引發例外。</param>
    private void ShowFatalErrorDialog(Exception? exception)
    {
        if (exception is null)
        {
            return;
        }

        var message = "發生未預期的錯誤,應用程式即將關閉以維持狀態一致。"
            + "\n\n錯誤類型:" + exception.GetType().FullName
            + "\n錯誤訊息:" + exception.Message
            + "\n\n完整記錄(含 stack trace)已寫入:\n" + _logsPath + "\n";

        // A failure while showing the box is logged, not thrown, so the handler does not raise a
        // second exception.
        try
        {
            System.Windows.MessageBox.Show(
                message,
                "Strategy Monitor — 未預期的錯誤",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
        }
        catch (Exception showError)
        {
            _logger.LogError(showError, "顯示錯誤對話框時再次發生例外。");
        }
    }

    /// <summary>
    /// 釋放資源,解除事件訂閱。
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        // With disposing false, nothing is unsubscribed. The dispatcher handler is removed from
        // Application.Current, so it stays attached if that is null, while the two static events
        // are always removed.
        if (disposing && _attached)
        {
            var application = System.Windows.Application.Current;
            if (application is not null)
            {
                application.DispatcherUnhandledException -= OnDispatcherUnhandledException;
            }

            AppDomain.CurrentDomain.UnhandledException -= OnAppDomainUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            _attached = false;
        }

        // Set even when nothing was attached, so later calls return at once.
        _disposed = true;
    }
}
