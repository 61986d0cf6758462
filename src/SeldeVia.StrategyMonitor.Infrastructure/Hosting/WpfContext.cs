using System.Windows;
using System.Windows.Threading;
using SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;

namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting;

/// <summary>
/// 主機與 WPF 應用程式共用的狀態;Application 由主機於 UI 執行緒建立後設定。
/// </summary>
public sealed class WpfContext : IWpfContext
{
    public WpfContext(IServiceProvider services)
    {
        Services = services;
    }

    /// <summary>
    /// 為 true 時,應用程式結束即停止主機。
    /// </summary>
    public bool IsLifetimeLinked { get; set; } = true;

    public bool IsRunning { get; set; }

    public ShutdownMode ShutdownMode { get; set; } = ShutdownMode.OnMainWindowClose;

    public Application Application { get; set; } = null!;

    public IServiceProvider Services { get; }

    public Dispatcher Dispatcher => Application.Dispatcher;
}
