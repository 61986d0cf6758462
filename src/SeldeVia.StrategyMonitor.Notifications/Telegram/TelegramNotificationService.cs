/*
 * Sends text to a Telegram chat through the Bot API sendMessage method, using a bot token and chat
 * id from user settings read at each call. IsEnabled needs the switch on and both values present.
 * SendAsync checks them again: a disabled switch is a debug-logged success, and a missing token or
 * chat id is a failure before any request is made. The token goes into the URL path and the chat
 * id into the JSON body. Non-success statuses and exceptions are logged and returned as failures.
 */
using System.Net.Http.Json;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Notifications.Telegram;

internal sealed class TelegramNotificationService(
    ILogger<TelegramNotificationService> _logger,
    HttpClient _httpClient,
    IUserSettingsStorageManager _userSettings
) : ITelegramNotificationService
{
    public bool IsEnabled()
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        return settings.EnableTelegram
            && !string.IsNullOrEmpty(settings.TelegramBotToken)
            && !string.IsNullOrEmpty(settings.TelegramChatId);
    }

    public async Task<Result> SendAsync(string content, CancellationToken cancellationToken = default)
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        if (!settings.EnableTelegram)
        {
            _logger.LogDebug("Telegram notification is disabled.");
            return Result.Success;
        }

        // Either value being empty fails, because the request needs both the token in the path and
        // the chat id in the body.
        if (string.IsNullOrEmpty(settings.TelegramBotToken) || string.IsNullOrEmpty(settings.TelegramChatId))
        {
            var error = Error.Unexpected("Telegram bot token or chat ID is empty.");
            _logger.LogError("Telegram bot token or chat ID is empty.");
            return Result.Failure(error);
        }

        // Property names are written in snake_case as the Bot API expects. They serialize
        // unchanged because they already begin in lowercase.
        var payload = new
        {
            chat_id = settings.TelegramChatId,
            text = content,
        };

        try
        {
            // The token is placed in the path, so the request address differs from call to call,
            // and no Authorization header is used.
            var response = await _httpClient.PostAsJsonAsync(
                $"https://api.telegram.org/bot{settings.TelegramBotToken}/sendMessage",
                payload,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                var error = Error.Unexpected($"Failed to send message to Telegram. Status code: {response.StatusCode}");
                _logger.LogError("Failed to send message to Telegram. Status code: {StatusCode}", response.StatusCode);
                return Result.Failure(error);
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is kept; a timeout after 5 seconds or a cancellation also
            // ends up here.
            var error = Error.Unexpected(ex.Message);
            _logger.LogError("Failed to send message to Telegram. Exception: {ExceptionMessage}", ex.Message);
            return Result.Failure(error);
        }

        return Result.Success;
    }
}
