/*
 * Contract for a service that is handed the WPF Application so it can set itself up against it.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;

public interface IWpfService
{
    void Initialize(Application application);
}
