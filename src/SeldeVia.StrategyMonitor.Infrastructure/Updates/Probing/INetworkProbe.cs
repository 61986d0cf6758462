namespace SeldeVia.StrategyMonitor.Infrastructure.Updates.Probing;

/// <summary>
/// Reports whether the network is currently usable to fetch a given HTTPS URL.
/// </summary>
public interface INetworkProbe
{
    /// <summary>
    /// Determines whether a single, cheap request to <paramref name="url"/> can currently
    /// be served by the network.
    /// </summary>
    /// <param name="url">The URL to probe. Should be a lightweight, historically-stable endpoint of the host whose availability actually matters.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns><c>true</c> when the network is usable; otherwise <c>false</c>.</returns>
    Task<bool> IsReachableAsync(Uri url, CancellationToken cancellationToken = default);
}
