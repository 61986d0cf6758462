/*
 * Wraps calls to a strategy service over HTTP and turns every outcome into a Result, except
 * cancellation by the caller. Both public operations pass through one private send routine. That
 * routine resolves a base address, builds a request with JSON headers and sends it. On a success
 * status it streams the body into a shared deserializer. On any other status it parses the body as
 * an error object and maps the status code to an error kind. Bad URLs, connection failures and
 * timeouts become typed failures.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using Error = SeldeVia.SharedKernel.Error;

namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

/// <summary>
/// The server URL is read from the current-server source on every request, so changing it there
/// affects the next call without recreating this client.
/// </summary>
public sealed class StrategyCenterClient : IStrategyCenterClient
{
    /// <summary>
    /// Web defaults give camelCase names; nulls are left out of request bodies.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions =
        new(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

    /// <summary>
    /// Shared by both malformed-address paths: a string Uri cannot parse at all, and one it parses
    /// but whose scheme the HTTP handler then rejects.
    /// </summary>
    private static readonly Error InvalidServerUrl = Error.Invalid(
        "StrategyCenter.InvalidUrl",
        "伺服器位址格式錯誤,請輸入含 http:// 或 https:// 的完整位址。");

    private HttpClient _httpClient;
    private ICurrentServerUrl _currentServerUrl;
    private ILogger<StrategyCenterClient> _logger;

    private readonly StrategyCenterOptions _optionsValue;

    public StrategyCenterClient(
        HttpClient httpClient,
        IOptions<StrategyCenterOptions> options,
        ICurrentServerUrl currentServerUrl,
        ILogger<StrategyCenterClient> logger)
    {
        _httpClient = httpClient;
        _currentServerUrl = currentServerUrl;
        _logger = logger;
        // Options are read once here, so BaseAddresses stays fixed for this instance's lifetime.
        _optionsValue = options.Value;
    }

    public async Task<Result<IReadOnlyCollection<StrategyResponse>>> ListStrategiesAsync(
        CancellationToken cancellationToken = default)
    {
        // The array is returned as the read-only collection, so an empty JSON array is a success
        // with no items.
        var result = await SendRequestAsync<StrategyResponse[]>(
                method: HttpMethod.Get,
                path: "api/strategies",
                serverUrlOverride: null,
                body: null,
                cancellationToken)
            .ConfigureAwait(false);

        // Only the payload type is widened; a failure's Error passes through unchanged.
        return result.IsSuccess
            ? Result<IReadOnlyCollection<StrategyResponse>>.Success(result.Value)
            : Result<IReadOnlyCollection<StrategyResponse>>.Failure(result.Error);
    }

    public async Task<Result<LoginResponse>> LoginAsync(
        LoginRequest request,
        string? serverUrlOverride = null,
        CancellationToken cancellationToken = default)
    {
        // A null request throws instead of producing a failure Result, unlike every other bad
        // input in this class.
        ArgumentNullException.ThrowIfNull(request);

        // Serialized up front so SendRequestAsync sends the exact bytes with an explicit JSON
        // content type.
        var body = JsonSerializer.SerializeToUtf8Bytes(request, JsonOptions);

        // A non-blank override sends this login to that server instead of the current or
        // configured one; null or whitespace falls back to the usual precedence.
        var result = await SendRequestAsync<LoginResponse>(
                method: HttpMethod.Post,
                path: "api/users/login",
                serverUrlOverride: serverUrlOverride,
                body: body,
                cancellationToken)
            .ConfigureAwait(false);

        return result.IsSuccess
            ? Result<LoginResponse>.Success(result.Value)
            : Result<LoginResponse>.Failure(result.Error);
    }

    /// <summary>
    /// Every failure except caller cancellation comes back as a Result instead of an exception. A
    /// cancelled token still throws.
    /// </summary>
    private async Task<Result<TResponse>> SendRequestAsync<TResponse>(
        HttpMethod method,
        string path,
        string? serverUrlOverride,
        byte[]? body,
        CancellationToken cancellationToken)
        where TResponse : class
    {
        // Null only when no override, no current server URL and no configured address exist.
        Uri? requestUri;
        // Only URI parsing can throw here; for example an override of "abc" has no scheme, so new
        // Uri throws UriFormatException and the call ends as InvalidServerUrl without any network
        // traffic.
        try
        {
            requestUri = TryBuildRequestUri(path, serverUrlOverride);
        }
        catch (UriFormatException exception)
        {
            _logger.LogWarning(exception, "StrategyCenter 位址格式錯誤,無法發送 {Method} {Path}。", method, path);
            return Result<TResponse>.Failure(InvalidServerUrl);
        }

        if (requestUri is null)
        {
            _logger.LogError(
                "StrategyCenter 端點未設定,無法發送 {Method} {Path}。",
                method,
                path);

            // A missing address is reported as Unexpected rather than Invalid, which keeps it
            // apart from a typed-in address that failed to parse.
            return Result<TResponse>.Failure(
                Error.Unexpected(
                    "StrategyCenter.NotConfigured",
                    "StrategyCenter 端點尚未設定,請於組態檔 StrategyCenter:BaseAddresses 提供伺服器位址。"));
        }

        using var request = new HttpRequestMessage(method, requestUri);
        // Asks for JSON on every request, including GET calls that carry no body.
        request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        // GET calls pass a null body, so they carry no content and no Content-Type header.
        if (body is not null)
        {
            request.Content = new ByteArrayContent(body);
            request.Content.Headers.ContentType =
                new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
        }

        try
        {
            // ResponseHeadersRead lets the body be streamed into the deserializer; the response
            // must stay undisposed until that read finishes, which the using scope ensures.
            using var response = await _httpClient.SendAsync(
                    request,
                    HttpCompletionOption.ResponseHeadersRead,
                    cancellationToken)
                .ConfigureAwait(false);

            // Any 2xx counts as success and must carry a JSON body; a 204 with an empty body
            // reaches the deserializer, which throws JsonException on an empty stream, so it ends
            // as DeserializationFailed.
            if (response.IsSuccessStatusCode)
            {
                return await ReadJsonAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
            }

            _logger.LogWarning(
                "StrategyCenter {Method} {Path} 回應失敗,狀態碼 {Status}。",
                method,
                path,
                (int)response.StatusCode);

            // The failed response's body is read here, inside the same try, so a connection error
            // during that read is still caught below.
            return Result<TResponse>.Failure(
                await ToErrorAsync(response, cancellationToken).ConfigureAwait(false));
        }
        catch (HttpRequestException exception)
        {
            // Covers failures below HTTP such as a refused connection or a failed name lookup, all
            // reported as Unavailable with a generic retry message.
            _logger.LogWarning(
                exception,
                "StrategyCenter {Method} {Path} 連線失敗。",
                method,
                path);

            return Result<TResponse>.Failure(
                Error.Unavailable(
                    "StrategyCenter.ConnectionError",
                    "無法連接到服務器,請稍後再試。"));
        }
        catch (NotSupportedException exception)
        {
            // A scheme other than http or https, e.g. "localhost:5080" read as the scheme "localhost".
            _logger.LogWarning(exception, "StrategyCenter 位址格式錯誤,無法發送 {Method} {Path}。", method, path);
            return Result<TResponse>.Failure(InvalidServerUrl);
        }
        catch (TaskCanceledException exception)
            when (!cancellationToken.IsCancellationRequested)
        {
            // Reached only when the caller's token is not cancelled, which is how HttpClient's own
            // timeout shows up; a cancellation by the caller fails the filter and propagates as an
            // exception.
            _logger.LogWarning(
                exception,
                "StrategyCenter {Method} {Path} 逾時。",
                method,
                path);

            return Result<TResponse>.Failure(
                Error.Timeout(
                    "StrategyCenter.Timeout",
                    "請求超時,請稍後再試。"));
        }
    }

    /// <summary>
    /// Precedence: explicit override, then the session's current server URL, then the first
    /// configured address. Whitespace-only strings count as absent. A malformed URL throws
    /// UriFormatException, which SendRequestAsync turns into an Invalid failure.
    /// </summary>
    private Uri? TryBuildRequestUri(string path, string? serverUrlOverride)
    {
        var baseAddresses = _optionsValue.BaseAddresses;

        // Each source is checked before any Uri is built, so a blank override never hides a usable
        // current or configured address.
        var hasOverride = !string.IsNullOrWhiteSpace(serverUrlOverride);
        var hasCurrent = !string.IsNullOrWhiteSpace(_currentServerUrl.Current);
        var hasConfigured = baseAddresses.Count > 0;

        if (!hasOverride && !hasCurrent && !hasConfigured)
        {
            return null;
        }

        var baseUri = hasOverride
            ? new Uri(serverUrlOverride!)
            : hasCurrent
                ? new Uri(_currentServerUrl.Current!)
                : new Uri(baseAddresses[0]);

        return new Uri(baseUri, path);
    }

    private async Task<Result<TResponse>> ReadJsonAsync<TResponse>(
        HttpResponseMessage response,
        CancellationToken cancellationToken)
        where TResponse : class
    {
        // Success bodies go through the same routine as error bodies, so a null or malformed
        // payload becomes a failure Result here too.
        return await TryDeserializeAsync<TResponse>(
                response.Content,
                cancellationToken)
            .ConfigureAwait(false);
    }

    private async Task<Error> ToErrorAsync(
        HttpResponseMessage response,
        CancellationToken cancellationToken)
    {
        // Used when the body is not a parsable error object or has neither Detail nor Title, e.g.
        // "伺服器回應狀態碼 502。".
        var fallbackMessage = $"伺服器回應狀態碼 {(int)response.StatusCode}。";

        // A failed parse is not passed on; it only chooses the fallback message, although
        // TryDeserializeAsync has already logged its own warning.
        var problemResult = await TryDeserializeAsync<ErrorResponse>(
                response.Content,
                cancellationToken)
            .ConfigureAwait(false);

        // Detail wins over Title; blank values are skipped.
        var message = problemResult.IsSuccess
            ? !string.IsNullOrWhiteSpace(problemResult.Value?.Detail)
                ? problemResult.Value.Detail
                : !string.IsNullOrWhiteSpace(problemResult.Value?.Title)
                    ? problemResult.Value.Title
                    : fallbackMessage
            : fallbackMessage;

        // The status code alone decides the error kind; the body only supplies the message.
        return MapStatusToError(response.StatusCode, message);
    }

    /// <summary>
    /// A JSON "null" body counts as an empty response; malformed JSON becomes DeserializationFailed
    /// carrying the parser message.
    /// </summary>
    private async Task<Result<T>> TryDeserializeAsync<T>(
        HttpContent content,
        CancellationToken cancellationToken)
        where T : class
    {
        try
        {
            // The stream is disposed when this try block ends, on success and on a parse error
            // alike.
            await using var stream = await content.ReadAsStreamAsync(cancellationToken);
            var value = await JsonSerializer.DeserializeAsync<T>(
                stream,
                JsonOptions,
                cancellationToken);

            // Only a JSON literal null reaches this branch; an empty body throws JsonException
            // instead.
            if (value is null)
            {
                _logger.LogWarning(
                    "StrategyCenter 回應內容為空,無法反序列化為 {Type}。",
                    typeof(T).Name);

                return Result<T>.Failure(
                    Error.Unexpected(
                        "StrategyCenter.EmptyResponse",
                        "伺服器回傳空的回應內容。"));
            }

            return Result<T>.Success(value);
        }
        catch (JsonException exception)
        {
            _logger.LogWarning(
                exception,
                "StrategyCenter 回應內容無法解析為 {Type}。",
                typeof(T).Name);

            // The message names the target type and includes the parser's text, so a malformed
            // login reply reads "回應內容無法解析為 LoginResponse:" followed by that parser text.
            return Result<T>.Failure(
                Error.Unexpected(
                    "StrategyCenter.DeserializationFailed",
                    "回應內容無法解析為 " + typeof(T).Name + ":" + exception.Message));
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Rethrows the caller's own cancellation unchanged, so it is never turned into a
            // failure Result.
            throw;
        }
    }

    /// <summary>
    /// Only non-success statuses get here, and codes with no case of their own, such as 405, 422 or
    /// 429, also fall to the default Unavailable arm.
    /// </summary>
    private static Error MapStatusToError(
        HttpStatusCode statusCode,
        string message)
    {
        // Statuses without their own case, including 502 and 503, become Unavailable.
        return statusCode switch
        {
            HttpStatusCode.BadRequest => Error.Invalid(
                "StrategyCenter.BadRequest",
                message),
            HttpStatusCode.Unauthorized => Error.Unauthorized(
                "StrategyCenter.Unauthorized",
                message),
            HttpStatusCode.Forbidden => Error.AccessDenied(
                "StrategyCenter.Forbidden",
                message),
            HttpStatusCode.NotFound => Error.NotFound(
                "StrategyCenter.NotFound",
                message),
            HttpStatusCode.Conflict => Error.Conflict(
                "StrategyCenter.Conflict",
                message),
            HttpStatusCode.InternalServerError => Error.Unexpected(
                "StrategyCenter.InternalServerError",
                message),
            HttpStatusCode.GatewayTimeout => Error.Timeout(
                "StrategyCenter.GatewayTimeout",
                message),
            _ => Error.Unavailable(
                "StrategyCenter.Unavailable",
                message)
        };
    }
}
