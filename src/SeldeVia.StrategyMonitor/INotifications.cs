/*
 * Declares asynchronous sending of notification text that yields a Result, by default or through a
 * chosen notification service type.
 */
using System.Threading;
using System.Threading.Tasks;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Modules;

public interface INotifications
{
    Task<Result> SendAsync(string content, CancellationToken cancellationToken = default);
    /// <summary>
    /// TService picks the target service by type and must implement INotificationService.
    /// </summary>
    Task<Result> SendAsync<TService>(string content, CancellationToken cancellationToken = default)
       where TService : INotificationService;
}
