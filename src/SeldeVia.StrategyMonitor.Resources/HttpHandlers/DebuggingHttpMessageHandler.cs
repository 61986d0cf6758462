/*
 * Logs each outgoing HTTP request's method and URI, passes the request down the handler chain,
 * then logs the response status code and returns the response unchanged.
 */
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SeldeVia.StrategyMonitor.Resources.HttpHandlers;

// Handler for debugging purposes
internal sealed class DebuggingHttpMessageHandler(
    ILogger<DebuggingHttpMessageHandler> _logger)
    : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Request: {Method} {Uri}", request.Method, request.RequestUri);

        // If the inner handler throws or is cancelled, the exception propagates and no response
        // line is logged.
        var response = await base.SendAsync(request, cancellationToken);

        _logger.LogInformation("Response: {StatusCode}", response.StatusCode);

        return response;
    }
}
