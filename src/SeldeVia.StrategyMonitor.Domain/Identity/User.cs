using System;

namespace SeldeVia.StrategyMonitor.Domain.Identity;

/// <summary>
/// Represents a signed-in user and the access token of the account.
/// </summary>
public sealed record User
{
    /// <summary>
    /// Gets the display name or account identifier for the signed-in user.
    /// </summary>
    public string Account { get; init; } = string.Empty;

    /// <summary>
    /// Gets the bearer token or API key associated with this account.
    /// </summary>
    public string AccessToken { get; init; } = string.Empty;

    /// <summary>
    /// Gets the timestamp when the user signed in.
    /// </summary>
    public DateTimeOffset SignedInAt { get; init; }

    /// <summary>
    /// Gets the optional expiration date of the access token.
    /// </summary>
    /// <remarks>
    /// When <c>null</c>, the token has no known expiration.
    /// </remarks>
    public DateTimeOffset? ExpiresAt { get; init; }

    /// <summary>
    /// Initializes a new, empty <see cref="User"/>.
    /// </summary>
    public User()
    {
    }

    /// <summary>
    /// Initializes a new <see cref="User"/> with the given account data.
    /// </summary>
    public User(string account, string accessToken, DateTimeOffset signedInAt, DateTimeOffset? expiresAt = null)
    {
        // Arguments are stored as passed, with no checks, so a null here replaces the string.Empty
        // default. Because this is a record, a user built from empty strings, a default time and
        // no expiry compares equal to Anonymous.
        Account = account;
        AccessToken = accessToken;
        // The sign-in time comes from the caller and is never stamped here.
        SignedInAt = signedInAt;
        ExpiresAt = expiresAt;
    }

    /// <summary>
    /// Returns a sentinel <see cref="User"/> representing an unauthenticated session.
    /// </summary>
    public static User Anonymous { get; } = new()
    {
        Account = string.Empty,
        AccessToken = string.Empty,
        SignedInAt = default,
        ExpiresAt = null
    };
}
