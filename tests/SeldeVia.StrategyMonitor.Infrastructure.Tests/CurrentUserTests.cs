/*
 * Checks that SetUser and Clear each raise Changed once, in call order, with the previous and the
 * new user, and that IsAuthenticated follows them.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Identity;

namespace SeldeVia.StrategyMonitor.Infrastructure.Tests;

public sealed class CurrentUserTests
{
    [Fact]
    public void SetUser_and_Clear_raise_Changed_with_the_previous_and_new_user()
    {
        var currentUser = new CurrentUser();
        var changes = new List<UserChangedEventArgs>();
        currentUser.Changed += (_, e) => changes.Add(e);
        var user = new User("tester", "token", DateTimeOffset.Now);

        currentUser.SetUser(user);
        Assert.True(currentUser.IsAuthenticated);
        currentUser.Clear();

        Assert.False(currentUser.IsAuthenticated);
        // The first event has no previous user and the second no new one; null! stands in for that
        // absence.
        Assert.Equal([new UserChangedEventArgs(null!, user), new UserChangedEventArgs(user, null!)], changes);
    }
}
