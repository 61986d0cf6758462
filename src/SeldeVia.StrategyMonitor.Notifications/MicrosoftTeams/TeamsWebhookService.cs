/*
 * Posts a message to a Microsoft Teams incoming webhook whose URL comes from user settings read at
 * each call. IsEnabled needs the switch on and a non-empty URL. SendAsync checks both again: a
 * disabled switch is a debug-logged success, and an empty URL is a logged failure. The content is
 * posted as a small JSON object. Non-success statuses and exceptions are logged and returned as
 * failures carrying only the status code or the exception message.
 */
using System.Net.Http.Json;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;

internal sealed class TeamsWebhookService(
    ILogger<TeamsWebhookService> _logger,
    HttpClient _httpClient,
    IUserSettingsStorageManager _userSettings
) : ITeamsNotificationService
{
    public bool IsEnabled()
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        return settings.EnableTeamsWebhook && !string.IsNullOrEmpty(settings.TeamsWebhookUrl);
    }

    public async Task<Result> SendAsync(
        string content,
        CancellationToken cancellationToken = default
    )
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;

        if (!settings.EnableTeamsWebhook)
        {
            _logger.LogDebug("Microsoft Teams incoming webhook is disabled.");
            return Result.Success;
        }

        if (string.IsNullOrEmpty(settings.TeamsWebhookUrl))
        {
            var error = Error.Unexpected("Microsoft Teams incoming webhook URL is empty.");
            _logger.LogError("{Message}", error.Message);
            return Result.Failure(error);
        }

        // Serialized by PostAsJsonAsync as {"text": content}. A null content becomes a JSON null.
        var payload = new { text = content };

        try
        {
            // The null-forgiving operator only quiets the compiler, since the empty check above
            // has already returned when the URL is missing.
            var response = await _httpClient.PostAsJsonAsync(
                settings.TeamsWebhookUrl!,
                payload,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                // The response body is not read, so only the status code reaches the caller and
                // the log.
                var error = Error.Unexpected($"Failed to send message to Microsoft Teams webhook. Status code: {response.StatusCode}");
                _logger.LogError("{Message}", error.Message);
                return Result.Failure(error);
            }
        }
        catch (Exception ex)
        {
            var error = Error.Unexpected(ex.Message);
            _logger.LogError("{Message}", error.Message);
            return Result.Failure(error);
        }

        return Result.Success;
    }
}
