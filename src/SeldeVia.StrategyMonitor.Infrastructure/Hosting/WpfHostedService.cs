using System.Windows;
using SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting;

/// <summary>
/// 在 STA 執行緒上建立 <typeparamref name="TApp"/>,交給每個 <see cref="IWpfService"/>,
/// 顯示殼層視窗並執行;應用程式結束時停止主機。
/// </summary>
internal sealed class WpfHostedService<TApp> : IHostedService
    where TApp : Application
{
    private readonly WpfContext _context;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHostApplicationLifetime _lifetime;
    private readonly ILogger<WpfHostedService<TApp>> _logger;

    public WpfHostedService(
        WpfContext context,
        IServiceScopeFactory scopeFactory,
        IHostApplicationLifetime lifetime,
        ILogger<WpfHostedService<TApp>> logger)
    {
        _context = context;
        _scopeFactory = scopeFactory;
        _lifetime = lifetime;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var shown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var thread = new Thread(() => Run(shown)) { Name = "WPF UI" };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();

        // 殼層視窗顯示後才返回,其後啟動的服務送出的訊息已有視窗端的接收者。
        return shown.Task.WaitAsync(cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        if (_context.IsRunning)
        {
            _context.Dispatcher.Invoke(_context.Application.Shutdown);
        }

        return Task.CompletedTask;
    }

    private void Run(TaskCompletionSource shown)
    {
        // 視窗、頁面與其視圖模型都從這個與 UI 同壽命的範圍解析。
        using var scope = _scopeFactory.CreateScope();
        try
        {
            var app = scope.ServiceProvider.GetRequiredService<TApp>();
            app.ShutdownMode = _context.ShutdownMode;
            _context.Application = app;

            foreach (var service in scope.ServiceProvider.GetServices<IWpfService>())
            {
                service.Initialize(app);
            }

            app.Startup += (_, _) =>
            {
                scope.ServiceProvider.GetRequiredService<IShellWindow>().Show();
                shown.TrySetResult();
            };

            _context.IsRunning = true;
            app.Run();
        }
        catch (Exception ex)
        {
            _logger.LogCritical(ex, "WPF 應用程式執行失敗。");
            shown.TrySetException(ex);
        }
        finally
        {
            _context.IsRunning = false;
            shown.TrySetResult();
            if (_context.IsLifetimeLinked)
            {
                _lifetime.StopApplication();
            }
        }
    }
}
