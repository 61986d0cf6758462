/*
 * Signs in against the server named in the request through the strategy center client. On success
 * it builds a User from the account, the returned token and its expiry, records it as the current
 * user, and switches the current server URL when the request names one. A failed login returns its
 * error with neither the user nor the server touched.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Infrastructure.Identity;

/// <summary>
/// 向請求指定的伺服器登入;成功時設定目前使用者,並將該伺服器設為目前伺服器。失敗時兩者皆不變。
/// </summary>
public sealed class SignInManager : ISignInManager
{
    private readonly IStrategyCenterClient _client;
    private readonly ICurrentUser _currentUser;
    private readonly ICurrentServerUrl _currentServerUrl;

    public SignInManager(IStrategyCenterClient client, ICurrentUser currentUser, ICurrentServerUrl currentServerUrl)
    {
        _client = client;
        _currentUser = currentUser;
        _currentServerUrl = currentServerUrl;
    }

    public async Task<Result<User>> SignInAsync(SignInRequest request, CancellationToken cancellationToken = default)
    {
        // A null request throws instead of returning a failed result.
        ArgumentNullException.ThrowIfNull(request);

        var login = await _client
            .LoginAsync(new LoginRequest(request.Account, request.Password), request.ServerUrl, cancellationToken)
            .ConfigureAwait(false);
        if (login.IsFailure)
        {
            return Result<User>.Failure(login.Error);
        }

        // The sign-in time is taken from the local clock once the login has returned.
        var user = new User(request.Account, login.Value.AccessToken, DateTimeOffset.Now, login.Value.ExpiresAt);

        // A blank or whitespace ServerUrl keeps the previous current server.
        if (!string.IsNullOrWhiteSpace(request.ServerUrl))
        {
            _currentServerUrl.SetCurrent(request.ServerUrl);
        }

        // The server URL has already been switched by this point, so the user is recorded last.
        _currentUser.SetUser(user);
        return Result<User>.Success(user);
    }
}
