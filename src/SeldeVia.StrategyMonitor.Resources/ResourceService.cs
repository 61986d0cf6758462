/*
 * Calls the strategy center REST API over HTTP and turns each received response into a Result, so
 * error statuses do not throw. Each endpoint method sends one request with the current HttpClient
 * and hands the response to HandleResponseAsync. That method deserializes a success body with
 * Newtonsoft.Json, or maps an error body to an Error through ParseErrorAsync. WithBaseAddress and
 * WithBearerToken change the client that all later calls share, so a caller sets the address
 * first, then the token, then makes requests.
 */
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Json;
using System.Text;


namespace SeldeVia.StrategyMonitor.Resources;

/// <summary>
/// The _httpClient parameter is captured as a mutable field. The injected typed client is used
/// until WithBaseAddress swaps in one from the factory.
/// </summary>
internal sealed class ResourceService(ILogger<ResourceService> _logger, IHttpClientFactory _httpClientFactory, HttpClient _httpClient) : IResourceService
{
    /// <summary>
    /// The path starts with '/', so it resolves from the host root and drops any path segment in
    /// the base address. The other methods use relative 'api/...' paths, which keep that segment.
    /// </summary>
    public async Task<Result<OrderPlacedResponse>> PlaceOrderAsync(int strategyId, PlaceOrderRequest request, CancellationToken cancellationToken = default)
    {
        // Send POST request to /api/strategies/{strategyId}/orders
        var response = await _httpClient.PostAsJsonAsync($"/api/strategies/{strategyId}/orders", request, cancellationToken);

        // Parse and return the placed order as the response
        return await HandleResponseAsync<OrderPlacedResponse>(response, cancellationToken);
    }


    public async Task<Result<IEnumerable<StrategyWithLastLogResponse>>> ListStrategiesByUserAsync(string username, CancellationToken cancellationToken = default)
    {
        // The username is escaped, so '&', '#' or a space stays part of the account.
        var query = $"api/strategies/position?account={Uri.EscapeDataString(username)}";
        var response = await _httpClient.GetAsync(query, cancellationToken);
        return await HandleResponseAsync<IEnumerable<StrategyWithLastLogResponse>>(response, cancellationToken);
    }

    /// <summary>
    /// Asks for a single page of up to 1000 transactions and never requests later pages, so
    /// anything past the first 1000 is left out. Only the date part of start and end is sent: a
    /// start at 15:30 goes out as that day's date alone.
    /// </summary>
    public async Task<Result<Paged<TransactionResponse>>> ListStrategyTransactionsAsync(int strategyId, DateTime start, DateTime end, CancellationToken cancellationToken = default)
    {
        var query = new StringBuilder($"api/strategies/{strategyId}/transactions")
            .Append($"?datetime[gte]={start.ToString("yyyy-MM-dd")}")
            .Append($"&datetime[lte]={end.ToString("yyyy-MM-dd")}")
            .Append($"&page=1")
            .Append($"&pageSize=1000")
            .Append($"&includeSimulated=true")
            .ToString();
        var response = await _httpClient.GetAsync(query, cancellationToken);
        return await HandleResponseAsync<Paged<TransactionResponse>>(response, cancellationToken);
    }

    /// <summary>
    /// Sends DELETE to the strategy's orders path. The body is read as object only to reuse
    /// HandleResponseAsync; the value is dropped, and only success or the error is kept.
    /// </summary>
    public async Task<Result> ClearStrategyTransactionsAsync(int strategyId, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.DeleteAsync($"api/strategies/{strategyId}/orders", cancellationToken);
        var result = await HandleResponseAsync<object>(response, cancellationToken);
        return result.IsFailure ? Result.Failure(result.Error) : Result.Success;
    }

    public async Task<Result> CreateInternalOrderHistoryAsync(int strategyId, IEnumerable<CreateInternalOrderRequest> orders, CancellationToken cancellationToken = default)
    {
        // Wraps the orders with the strategy ID in one anonymous body, serialized as strategyId
        // and orders.
        var response = await _httpClient.PostAsJsonAsync(
            "api/internalOrders/history",
            new { StrategyId = strategyId, Orders = orders },
            cancellationToken);
        // The value is deserialized only to reuse the error mapping, then dropped; only failure or
        // success survives.
        var result = await HandleResponseAsync<object>(response, cancellationToken);
        return result.IsFailure ? Result.Failure(result.Error) : Result.Success;
    }

    public async Task<Result> DeleteStrategyAsync(int strategyId, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.DeleteAsync($"api/strategies/{strategyId}", cancellationToken);
        var result = await HandleResponseAsync<object>(response, cancellationToken);
        return result.IsFailure ? Result.Failure(result.Error) : Result.Success;
    }

    public async Task<Result<IEnumerable<InstrumentResponse>>> ListInstrumentsAsync(CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.GetAsync("api/instruments", cancellationToken);
        return await HandleResponseAsync<IEnumerable<InstrumentResponse>>(response, cancellationToken);
    }

    /// <summary>
    /// PATCH sends the request as JSON, and the updated strategy is read back from the response
    /// body.
    /// </summary>
    public async Task<Result<StrategyResponse>> UpdateStrategyAsync(int strategyId, UpdateStrategyRequest request, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.PatchAsJsonAsync($"api/strategies/{strategyId}", request, cancellationToken);
        return await HandleResponseAsync<StrategyResponse>(response, cancellationToken);
    }

    /// <summary>
    /// Unlike the other calls, exceptions from the send itself are caught here too and returned as
    /// Result failures.
    /// </summary>
    public async Task<Result<TokenResponse>> GetTokenAsync(string username, string password, CancellationToken cancellationToken = default)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync("api/users/login", new { Username = username, Password = password }, cancellationToken);
            return await HandleResponseAsync<TokenResponse>(response, cancellationToken);
        }
        catch (HttpRequestException)
        {
            // Raised when the server can't be reached, for example a refused connection or an
            // unknown host.
            return Result<TokenResponse>.Failure(Error.Unavailable("無法連接到服務器。請檢查您的網絡設置或連接埠號"));
        }
        catch (TaskCanceledException)
        {
            // Raised by the 10-second client timeout or by cancellationToken; both give the same
            // failure.
            return Result<TokenResponse>.Failure(Error.Unexpected("請求超時。請稍後再試。"));
        }
        catch (Exception ex)
        {
            // Any other exception passes its message through, for example the
            // InvalidOperationException that HttpClient throws when no base address is set for
            // this relative path.
            return Result<TokenResponse>.Failure(Error.Unexpected($"{ex.Message}"));
        }
    }

    /// <summary>
    /// Replaces the client with a new one from the factory, and a malformed address throws
    /// UriFormatException here. A header added earlier by WithBearerToken lives on the replaced
    /// client, so call WithBearerToken after this. Returns this for chaining.
    /// </summary>
    public IResourceService WithBaseAddress(string address)
    {
        _httpClient = _httpClientFactory.CreateClient();
        _httpClient.BaseAddress = new Uri(address);

        return this;
    }

    public IResourceService WithBearerToken(string token)
    {
        // Authorization takes a single value, so Add would throw if a token were already set;
        // removing it first lets the token be replaced.
        if (_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            _httpClient.DefaultRequestHeaders.Remove("Authorization");

        // DefaultRequestHeaders applies to every later request made through this client.
        _httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
        return this;
    }

    public async Task<Result<IEnumerable<StrategyResponse>>> ListStrategiesAsync(CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.GetAsync($"api/strategies", cancellationToken);
        return await HandleResponseAsync<IEnumerable<StrategyResponse>>(response, cancellationToken);
    }

    /// <summary>
    /// No page parameters are sent, so the result is whatever page the server returns by default.
    /// </summary>
    public async Task<Result<Paged<PositionChangeLogResponse>>> ListPositionChangeLogsAsync(int strategyId, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.GetAsync($"api/strategies/{strategyId}/positions", cancellationToken);
        return await HandleResponseAsync<Paged<PositionChangeLogResponse>>(response, cancellationToken);
    }

    public async Task<Result<StrategyResponse>> CreateStrategyAsync(CreateStrategyRequest request, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.PostAsJsonAsync("api/strategies", request, cancellationToken);
        return await HandleResponseAsync<StrategyResponse>(response, cancellationToken);
    }

    /// <summary>
    /// An error status is mapped by ParseErrorAsync and logged. A success body is read as a string
    /// and deserialized into TResponse. Any exception while reading or deserializing, including
    /// cancellation, becomes an Unexpected error carrying the exception's message, so no exception
    /// leaves this method.
    /// </summary>
    private async Task<Result<TResponse>> HandleResponseAsync<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken = default)
    {
        try
        {
            if (!response.IsSuccessStatusCode)
            {
                var error = await ParseErrorAsync(response);
                _logger.LogError("Failed to handle response: {Error}", error);
                return Result<TResponse>.Failure(error);
            }
            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            // An empty success body makes DeserializeObject return null, and that null is what
            // Result.With receives.
            return Result<TResponse>.With(JsonConvert.DeserializeObject<TResponse>(content));
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to handle response: {Error}", ex);
            return Result<TResponse>.Failure(Error.Unexpected(ex.Message));
        }
    }

    /// <summary>
    /// Maps the Status field inside the error body, not the HTTP status code, to an Error kind. For
    /// example, a body with status 404 gives NotFound with its title and detail, while 502 falls
    /// through to Unavailable.
    /// </summary>
    private async Task<Error> ParseErrorAsync(HttpResponseMessage response)
    {
        try
        {
            var error = await response.Content.ReadFromJsonAsync<ErrorResponse>();
            // A JSON null body makes error! dereference null. The catch below then handles that
            // NullReferenceException like unreadable JSON.
            return error!.Status switch
            {
                400 => Error.Invalid(error.Title, error.Detail),
                401 => Error.Unauthorized(error.Title, error.Detail),
                403 => Error.Forbidden(error.Title, error.Detail),
                404 => Error.NotFound(error.Title, error.Detail),
                409 => Error.Conflict(error.Title, error.Detail),
                500 => Error.Unexpected(error.Title, error.Detail),
                _ => Error.Unavailable(error.Title, error.Detail)
            };
        }
        catch (Exception ex)
        {
            // Reads the raw body again, so it can be returned as the error text.
            var contentAsString = await response.Content.ReadAsStringAsync();
            _logger.LogError("Failed to parse error: {Error}", ex);
            // Only an HTTP 504 without a parseable body gets a fixed timeout message. Any other
            // unparsed response returns its raw body as an Unexpected error.
            if (response.StatusCode == HttpStatusCode.GatewayTimeout)
            {
                return Error.Unavailable("請求超時。");
            }
            return Error.Unexpected(contentAsString);
        }
    }
}
