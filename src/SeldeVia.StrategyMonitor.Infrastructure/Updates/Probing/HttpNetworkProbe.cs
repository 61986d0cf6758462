/*
 * Reports whether a host answers a HEAD request, returning false for 5xx responses, transport
 * errors, timeouts and cancellation, so callers get a bool instead of an exception.
 */
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Updates.Probing;

/// <summary>
/// 以 HEAD 請求探測 URL 是否可達,作為 <see cref="INetworkProbe"/> 的最小實作。
/// 不假設 Uri 指向 GitHub — 任何能回應 HEAD 的端點都可作為探測對象。
/// 注意:本探測的可達性 ≠ manifest 解析成功,僅代表網路層可到達該主機。
/// </summary>
public sealed class HttpNetworkProbe : INetworkProbe
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<HttpNetworkProbe> _logger;

    public HttpNetworkProbe(IHttpClientFactory httpClientFactory, ILogger<HttpNetworkProbe> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public async Task<bool> IsReachableAsync(Uri url, CancellationToken cancellationToken = default)
    {
        // A null url yields false rather than throwing.
        if (url is null)
        {
            return false;
        }

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, url);
            // Only the headers are awaited; a 405 from a server that rejects HEAD still counts as
            // reachable, while a 503 does not.
            using var response = await _httpClientFactory
                .CreateClient("HttpNetworkProbe")
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);

            // 2xx 或任何低於 500 的回應(伺服器有回應)視為可達；5xx 視為不可達。
            return response.IsSuccessStatusCode || (int)response.StatusCode < 500;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or OperationCanceledException)
        {
            // Cancellation through the caller's own token also lands here, so it returns false
            // rather than propagating.
            _logger.LogDebug("網路探測 {Url} 失敗:{Message}", url, ex.Message);
            return false;
        }
    }
}
