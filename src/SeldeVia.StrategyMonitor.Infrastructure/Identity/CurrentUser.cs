/*
 * Keeps the signed-in user in a lock-guarded field, and raises Changed with the previous and new
 * user whenever SetUser or Clear replaces it.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Identity;

namespace SeldeVia.StrategyMonitor.Infrastructure.Identity;

public sealed class CurrentUser : ICurrentUser
{
    private readonly object _gate = new();
    private User? _user;

    /// <summary>
    /// A user whose access token is null or empty counts as not authenticated.
    /// </summary>
    public bool IsAuthenticated => Current?.AccessToken?.Length > 0;

    public string UserAccount => Current?.Account ?? string.Empty;

    public User? Current
    {
        get
        {
            lock (_gate)
            {
                return _user;
            }
        }
    }

    public event EventHandler<UserChangedEventArgs>? Changed;

    public void SetUser(User user)
    {
        ArgumentNullException.ThrowIfNull(user);

        User? previous;
        lock (_gate)
        {
            previous = _user;
            _user = user;
        }

        // Raised after the lock is released, so handlers run without holding _gate; it fires even
        // when the same user is set again.
        Changed?.Invoke(this, new UserChangedEventArgs(previous, user));
    }

    public void Clear()
    {
        User? previous;
        lock (_gate)
        {
            previous = _user;
            _user = null;
        }

        Changed?.Invoke(this, new UserChangedEventArgs(previous, null));
    }
}
