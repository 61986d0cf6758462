/*
 * Signs a user in by asking the given issuer for a token with the supplied credentials, then
 * storing the username and access token on the scoped current user. When the token request fails,
 * it returns that error and leaves the current user untouched.
 */
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Identity;

internal sealed class SignInManager : ISignInManager
{
    private readonly IUserSettingsStorageManager _userSettingsStorage;
    private readonly IResourceService _resourceService;
    private readonly ICurrentUser _currentUser;

    public SignInManager(
        IUserSettingsStorageManager userSettingsStorage,
        IResourceService resourceService,
        ICurrentUser currentUser)
    {
        _userSettingsStorage = userSettingsStorage;
        _resourceService = resourceService;
        _currentUser = currentUser;
    }

    public async Task<Result> SignInAsync(
        string username, 
        string password, 
        string issuerUri, 
        CancellationToken cancellationToken = default)
    {
        _userSettingsStorage.Read();

        // The resource service is pointed at issuerUri before the token call, so the request goes
        // to that issuer.
        var tokenResult =  await _resourceService
            .WithBaseAddress(issuerUri)
            .GetTokenAsync(username, password, cancellationToken);

        // Returning here keeps any earlier username and token in place after a failed attempt.
        if (tokenResult.IsFailure)
        {
            return Result.Failure(tokenResult.Error);
        }

        var tokenResponse = tokenResult.Value;

        // IsAuthenticated becomes true only if the returned access token is also non-empty.
        _currentUser.Username = username;
        _currentUser.AccessToken = tokenResponse.AccessToken;

        return Result.Success;
    }
}
