/*
 * Sends a text message through the LINE Notify HTTP endpoint, using user settings that are read
 * again on every call. IsEnabled reports whether the switch is on and a token is present.
 * SendAsync repeats those checks itself rather than relying on the caller: a disabled switch is a
 * quiet success and a missing token is a logged failure. The message is sent form-encoded with the
 * token as a bearer header. A non-success status or any thrown exception comes back as a failed
 * Result instead of propagating.
 */
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Notifications.Line;

internal sealed class LineNotificationService(
    ILogger<LineNotificationService> _logger,
    HttpClient _httpClient,
    IUserSettingsStorageManager _userSettings
) : ILineNotificationService
{
    public bool IsEnabled()
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;
        // Only empty is rejected here, while SendAsync also rejects whitespace, so a token of only
        // spaces counts as enabled but still fails when sent.
        return settings.EnableLineNotify && !string.IsNullOrEmpty(settings.LineNotifyToken);
    }

    public async Task<Result> SendAsync(
        string message,
        CancellationToken cancellationToken = default
    )
    {
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;

        // Disabled is reported as success, not failure, so a broadcast loop that skips the
        // IsEnabled check still treats the channel as done.
        if (!settings.EnableLineNotify)
        {
            _logger.LogDebug("Notification is disabled.");
            return Result.Success;
        }

        if (string.IsNullOrWhiteSpace(settings.LineNotifyToken))
        {
            var error = Error.Unexpected("Line Notify token is empty.");
            _logger.LogError("Error: {Error}", error.Message);
            return Result.Failure(error);
        }

        // A null message becomes an empty one, giving the body "message=". EscapeDataString keeps
        // the text inside the one form field, so "a&b c" is sent as "message=a%26b%20c".
        var content = new StringContent($"message={Uri.EscapeDataString(message ?? string.Empty)}", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");

        // The token goes on this request alone, so sends running at once on the shared client
        // never change each other's headers, and it may change between calls.
        using var request = new HttpRequestMessage(HttpMethod.Post, "https://notify-api.line.me/api/notify") { Content = content };
        request.Headers.Add("Authorization", $"Bearer {settings.LineNotifyToken}");
        try
        {
            var response = await _httpClient.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // The response body from the service is read and becomes the error message, so the
                // caller sees the service's own explanation.
                var error = Error.Unexpected(await response.Content.ReadAsStringAsync(cancellationToken));
                _logger.LogError("Error: {Error}. Status code: {StatusCode}", error.Message, response.StatusCode);
                return Result.Failure(error);
            }
            return Result.Success;
        }
        catch (Exception ex)
        {
            // This also catches the 5-second client timeout and cancellation; the full exception
            // text, stack trace included, becomes the error, and nothing is logged at this point.
            return Result.Failure(Error.Unexpected($"Unexpected error when sending line notification: {ex}"));
        }
    }
}
