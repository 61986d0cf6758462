using SeldeVia.StrategyMonitor.Modules;

namespace SeldeVia.StrategyMonitor.Notifications.Line;

/// <summary>
/// The LINE Notify channel, named by its own type so a single channel can be picked with
/// <c>INotifications.SendAsync&lt;TService&gt;</c>.
/// </summary>
public interface ILineNotificationService : INotificationService
{
}
