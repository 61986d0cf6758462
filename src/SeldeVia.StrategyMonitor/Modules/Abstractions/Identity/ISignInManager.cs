/*
 * Defines sign-in: a request holding account, password and an optional server URL, answered with a
 * Result wrapping the signed-in User.
 */
using SeldeVia.StrategyMonitor.Domain.Identity;
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;

public sealed record SignInRequest(
    string Account,
    string Password,
    string? ServerUrl = null);

public interface ISignInManager
{
    Task<Result<User>> SignInAsync(
        SignInRequest request,
        CancellationToken cancellationToken = default);
}
