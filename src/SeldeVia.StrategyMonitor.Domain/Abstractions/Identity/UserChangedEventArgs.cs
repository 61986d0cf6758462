using SeldeVia.StrategyMonitor.Domain.Identity;

namespace SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;

/// <summary>
/// Carries the old and new user state when a sign-in or sign-out changes the current session.
/// </summary>
/// <param name="Previous">The user before the change, or <c>null</c> if the session was anonymous.</param>
/// <param name="Current">The user after the change, or <c>null</c> if the session is now anonymous.</param>
public sealed record UserChangedEventArgs(User Previous, User Current);
