/*
 * Reads the current user's token on every call, so a later SetUser or Clear shows at once; it
 * returns null when no user is set.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Resources;

namespace SeldeVia.StrategyMonitor.Infrastructure.Identity;

internal sealed class SessionAccessTokenProvider : IAccessTokenProvider
{
    private readonly ICurrentUser _currentUser;

    public SessionAccessTokenProvider(ICurrentUser currentUser)
    {
        _currentUser = currentUser;
    }

    public string? GetAccessToken()
        => _currentUser.Current?.AccessToken;
}
