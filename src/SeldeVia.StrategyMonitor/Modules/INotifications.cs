/*
 * Declares an asynchronous contract for sending text content that returns a Result.
 */
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules;

public interface INotifications
{
    Task<Result> SendAsync(string content, CancellationToken cancellationToken = default);
}
