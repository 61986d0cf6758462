/*
 * Holds the user settings as a record whose properties are set only at creation: a username, a
 * strategy center URL, and enable flags, each paired with a path, token, chat id or webhook URL
 * for MultiCharts, XQ, LINE Notify, Telegram and Teams. Every string starts as empty rather than
 * null, and every flag starts false unless set at creation.
 */
namespace SeldeVia.StrategyMonitor.Domain;

public sealed record UserSettings
{
    public string Username { get; init; } = string.Empty;

    public string StrategyCenterUrl { get; init; } = string.Empty;

    public bool EnableMultiCharts { get; init; }

    public string MultiChartsPath { get; init; } = string.Empty;

    public bool EnableXQ { get; init; }

    public string XqPath { get; init; } = string.Empty;

    public bool EnableLineNotify { get; init; }

    public string LineNotifyToken { get; init; } = string.Empty;

    public bool EnableTelegram { get; init; }

    public string TelegramBotToken { get; init; } = string.Empty;

    public string TelegramChatId { get; init; } = string.Empty;

    public bool EnableTeamsWebhook { get; init; }

    public string TeamsWebhookUrl { get; init; } = string.Empty;
}
