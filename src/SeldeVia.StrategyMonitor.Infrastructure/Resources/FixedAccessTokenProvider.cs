/*
 * Returns the same constant access token on every call, never fetching or refreshing it.
 */
namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

internal sealed class FixedAccessTokenProvider : IAccessTokenProvider
{
    private const string Token = "ACCESS_TOKEN_PLACEHOLDER";

    public string GetAccessToken() => Token;
}
