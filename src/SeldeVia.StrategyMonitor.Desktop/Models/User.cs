/*
 * Holds a signed-in account with its access and refresh tokens, set once through Create.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public sealed class User
{
    public string Account { get; private set; }
    public string AccessToken { get; private set; }
    public string RefreshToken { get; private set; }

    private User(string account, string accessToken, string refreshToken)
    {
        Account = account;
        AccessToken = accessToken;
        RefreshToken = refreshToken;
    }

    /// <summary>
    /// Only this factory can build a User, because the constructor is private and the setters are
    /// private.
    /// </summary>
    public static User Create(string account, string accessToken, string refreshToken)
    {
        return new User(account, accessToken, refreshToken);
    }
}
