/*
 * Holds the signed-in user's name and access token; it counts as authenticated only when both are
 * non-empty.
 */
using SeldeVia.StrategyMonitor.Domain;

namespace SeldeVia.StrategyMonitor.Identity;

internal sealed class CurrentUser : ICurrentUser
{
    public bool IsAuthenticated => !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(AccessToken);
    public string Username { get; set; } = string.Empty;
    public string AccessToken { get; set; } = string.Empty;
}
