using SeldeVia.StrategyMonitor.Modules;

namespace SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;

/// <summary>
/// The Microsoft Teams incoming webhook channel, named by its own type so a single channel can be picked with
/// <c>INotifications.SendAsync&lt;TService&gt;</c>.
/// </summary>
public interface ITeamsNotificationService : INotificationService
{
}
