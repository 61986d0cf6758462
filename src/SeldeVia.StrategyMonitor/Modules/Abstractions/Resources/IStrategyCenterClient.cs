/*
 * Declares the calls made to the strategy center: listing strategies and logging in, each
 * reporting its outcome as a Result.
 */
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;

public interface IStrategyCenterClient
{
    Task<Result<IReadOnlyCollection<StrategyResponse>>> ListStrategiesAsync(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// serverUrlOverride defaults to null, so callers name a server only when they want one.
    /// </summary>
    Task<Result<LoginResponse>> LoginAsync(
        LoginRequest request,
        string? serverUrlOverride = null,
        CancellationToken cancellationToken = default);
}
