using System;
using SeldeVia.StrategyMonitor.Domain.Identity;

namespace SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;

/// <summary>
/// Provides access to the currently signed-in user within the application session.
/// </summary>
public interface ICurrentUser
{
    /// <summary>
    /// Gets a value indicating whether a user is currently signed in.
    /// </summary>
    bool IsAuthenticated { get; }

    /// <summary>
    /// Gets the account name of the current user, or <c>null</c> when the session is anonymous.
    /// </summary>
    string? UserAccount { get; }

    /// <summary>
    /// Gets the current user instance, or <c>null</c> when the session is anonymous.
    /// </summary>
    User? Current { get; }

    /// <summary>
    /// Occurs when the user state changes, either by signing in or signing out.
    /// </summary>
    event EventHandler<UserChangedEventArgs> Changed;

    /// <summary>
    /// Replaces the current session user with the supplied user.
    /// </summary>
    /// <param name="user">The newly signed-in user. Pass <c>null</c> to clear the session.</param>
    void SetUser(User? user);

    /// <summary>
    /// Clears the current user.
    /// </summary>
    void Clear();
}
