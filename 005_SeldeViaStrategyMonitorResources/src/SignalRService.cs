using Microsoft.AspNetCore.SignalR.Client;


namespace SeldeVia.StrategyMonitor.Resources;

public interface ISignalRService
{
    HubConnection HubConnection { get; }
}

internal sealed class RetryPolicy : IRetryPolicy
{
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
        => ((long)(retryContext.PreviousRetryCount / 50)) switch
        {
            < 1 => TimeSpan.FromSeconds(5),
            < 5 => TimeSpan.FromSeconds(30),
            _ => TimeSpan.FromMinutes(1)
        };
}
