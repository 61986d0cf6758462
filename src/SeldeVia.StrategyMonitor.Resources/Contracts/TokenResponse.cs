/*
 * Holds an access token and a refresh token, both required at construction.
 */
namespace SeldeVia.StrategyMonitor.Resources.Contracts;
public sealed record TokenResponse
{
    public required string AccessToken { get; init; }
    
    public required string RefreshToken { get; init; }
}
