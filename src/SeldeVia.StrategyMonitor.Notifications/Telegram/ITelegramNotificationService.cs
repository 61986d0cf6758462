using SeldeVia.StrategyMonitor.Modules;

namespace SeldeVia.StrategyMonitor.Notifications.Telegram;

/// <summary>
/// The Telegram bot channel, named by its own type so a single channel can be picked with
/// <c>INotifications.SendAsync&lt;TService&gt;</c>.
/// </summary>
public interface ITelegramNotificationService : INotificationService
{
}
