/*
 * Holds the shared state of WPF hosting: the Application with its dispatcher and shutdown mode,
 * flags for whether it is running and whether its lifetime is linked, and the dependency-injection
 * service provider.
 */
using System.Windows;
using System.Windows.Threading;

using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;

public interface IWpfContext
{
    bool IsLifetimeLinked { get; set; }
    bool IsRunning { get; set; }
    ShutdownMode ShutdownMode { get; set; }
    Application Application { get; set; }
    IServiceProvider Services { get; }
    Dispatcher Dispatcher { get; }
}
