/*
 * Login result with an access token; the expiry is optional and is null when it is left out.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

public sealed record LoginResponse(string AccessToken, DateTimeOffset? ExpiresAt = null);
