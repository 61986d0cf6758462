/*
 * Supplies an access token as a string through a synchronous call.
 */
namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

public interface IAccessTokenProvider
{
    string GetAccessToken();
}
