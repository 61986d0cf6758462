/*
 * Sends a text message to a notification HTTP endpoint, using user settings read at each call.
 * SendAsync returns success without sending when the feature is off and fails when the token is
 * blank. Otherwise it sets a bearer Authorization header on the client and posts the message
 * form-encoded to api/notify. Error status codes and exceptions from the request come back as
 * failed Results. The generic overload forwards only for ILineNotificationService.
 */
using System.Net.Http.Headers;
using System.Text;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Notifications;

internal sealed class LineNotification : INotifications
{
    private readonly ILogger<LineNotification> _logger;

    private readonly HttpClient _httpClient;
    private readonly IUserSettingsStorageManager _userSettings;

    public LineNotification(ILogger<LineNotification> logger, HttpClient httpClient, IUserSettingsStorageManager userSettings)
    {
        _logger = logger;
        _httpClient = httpClient;
        _userSettings = userSettings;
    }

    public async Task<Result> SendAsync(string message, CancellationToken cancellationToken = default)
    {
        // Settings are read on every send, so a changed flag or token applies to the next message
        // without rebuilding this instance.
        var userSettings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        // The flag is checked before the token, so an empty token with notifications off still
        // returns success.
        if (!userSettings.EnableLineNotify)
        {
            _logger.LogDebug("Notification is disabled.");
            return Result.Success;
        }

        if (string.IsNullOrWhiteSpace(userSettings.LineNotifyToken))
        {
            var error = Error.Unexpected("Line Notify token is empty.");
            _logger.LogError(error.Message);
            return Result.Failure(error);
        }

        // The header lives on the shared client and persists between calls, and Add does not
        // replace a value, so the previous token is removed first.
        if (_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            _httpClient.DefaultRequestHeaders.Remove("Authorization");
        _httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {userSettings.LineNotifyToken}");
        // A null message is sent as empty; "a b&c" is posted as message=a%20b%26c.
        var content = new StringContent($"message={Uri.EscapeDataString(message ?? string.Empty)}", Encoding.UTF8, "application/x-www-form-urlencoded");

        try
        {
            var response = await _httpClient.PostAsync("api/notify", content, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                // The response body becomes the error message; the status code is only logged.
                var error = Error.Unexpected(await response.Content.ReadAsStringAsync());
                _logger.LogError("Error: {error}. Status code: {StatusCode}", error, response.StatusCode);
                return Result.Failure(error);
            }

            return Result.Success;
        }
        catch (Exception ex)
        {
            // Cancellation and timeouts also end here, as a failure carrying the full exception
            // text.
            return Result.Failure(Error.Unexpected($"Unexpected error when sending line notification: {ex}"));
        }
    }

    /// <summary>
    /// This class is the LINE channel alone, so a typed send reaches it only for ILineNotificationService.
    /// </summary>
    public Task<Result> SendAsync<TService>(string content, CancellationToken cancellationToken = default)
        where TService : INotificationService =>
        typeof(TService) == typeof(Line.ILineNotificationService)
            ? SendAsync(content, cancellationToken)
            : Task.FromResult(Result.Failure(Error.Unexpected($"Service {typeof(TService).Name} is not found.")));
}
