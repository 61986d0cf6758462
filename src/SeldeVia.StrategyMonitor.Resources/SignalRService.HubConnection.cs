using Microsoft.AspNetCore.SignalR.Client;


namespace SeldeVia.StrategyMonitor.Resources;

public partial interface ISignalRService
{
    HubConnection HubConnection { get; }
}

internal sealed partial class SignalRService
{
    /// <summary>
    /// The current hub connection; none exists before EstablishConnectionAsync or after it closed.
    /// </summary>
    public HubConnection HubConnection => _connection ?? throw new InvalidOperationException("SignalR connection is not established");
}

internal sealed class RetryPolicy : IRetryPolicy
{
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
        => (retryContext.PreviousRetryCount / 50) switch
        {
            < 1 => TimeSpan.FromSeconds(5),
            < 5 => TimeSpan.FromSeconds(30),
            _ => TimeSpan.FromMinutes(1)
        };
}
