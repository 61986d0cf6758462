/*
 * Exercises the LINE Notify, Telegram and Microsoft Teams channels through the program's own
 * registrations, with every outgoing HTTP request answered by RecordingHandler instead of the
 * network. Each test writes user settings through the settings store and only then resolves
 * INotifications, so the channels see the values just written. The handler reads its answer from a
 * mutable field, which lets a test switch to refusals or thrown errors before sending. Recorded
 * requests are compared field by field as tuples. Classes in the user-settings collection share a
 * TempHome fixture and run one at a time.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.StrategyMonitor.Notifications.Line;
using SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;
using SeldeVia.StrategyMonitor.Notifications.Telegram;
using SeldeVia.StrategyMonitor.Storage;
using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Notifications.Tests;

/// <summary>
/// Turns off parallel runs for every class in this collection, all of which share one TempHome
/// fixture.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class UserSettingsCollection : ICollectionFixture<TempHome>
{
    /// <summary>
    /// The collection's name, which classes join with [Collection(UserSettingsCollection.Name)].
    /// </summary>
    public const string Name = "user-settings.json";
}

/// <summary>
/// Answers every request in place of the network and keeps what was sent.
/// </summary>
internal sealed class RecordingHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
{
    /// <summary>
    /// Holds one tuple per request, in arrival order. Authorization and content type are null when
    /// absent, and the body is empty when there is no content.
    /// </summary>
    public List<(HttpMethod Method, Uri Uri, string? Authorization, string? ContentType, string Body)> Requests { get; } = [];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Reads the body as text before recording, since the tests compare it as a string.
        var body = request.Content is null ? string.Empty : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request.Method, request.RequestUri!, request.Headers.Authorization?.ToString(),
            request.Content?.Headers.ContentType?.MediaType, body));
        // The answer function picks the response and may throw, which reaches the channel as a
        // failed send.
        return answer(request);
    }
}

/// <summary>
/// A channel interface the tests expect to have no registration, used to see how a typed send
/// handles an unknown channel.
/// </summary>
public interface IUnregisteredNotificationService : INotificationService;

[Collection(UserSettingsCollection.Name)]
public sealed class NotificationTests : IDisposable
{
    private const string TeamsWebhookUrl = "http://127.0.0.1:9/webhook/abc";

    /// <summary>
    /// Enables all three channels with credentials; tests derive variants from it with `with`.
    /// </summary>
    private static readonly UserSettings AllChannels = new()
    {
        EnableLineNotify = true,
        LineNotifyToken = "line-token",
        EnableTelegram = true,
        TelegramBotToken = "123:bot",
        TelegramChatId = "-42",
        EnableTeamsWebhook = true,
        TeamsWebhookUrl = TeamsWebhookUrl,
    };

    private readonly RecordingHandler _handler;
    private readonly ServiceProvider _provider;

    /// <summary>
    /// Read on each request through the handler's lambda, so reassigning it in a test changes later
    /// answers. The default answer is 200 OK with no body.
    /// </summary>
    private Func<HttpRequestMessage, HttpResponseMessage> _answer = _ => new HttpResponseMessage(HttpStatusCode.OK);

    public NotificationTests(TempHome _)
    {
        _handler = new RecordingHandler(request => _answer(request));
        var services = new ServiceCollection().AddLogging().AddUserSettingsStorage();
        NotificationServiceExtensions.AddNotifications(services);
        // Every HttpClient the channels get uses this one primary handler, so all their traffic is
        // recorded.
        services.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => _handler));
        _provider = services.BuildServiceProvider();
    }

    public void Dispose() => _provider.Dispose();

    /// <summary>
    /// Writes first and fails the test if the write fails, then resolves the manager, so the
    /// channels read the new settings.
    /// </summary>
    private INotifications Notifications(UserSettings settings)
    {
        Assert.True(_provider.GetRequiredService<IUserSettingsStorageManager>().Write(settings).IsSuccess);
        return _provider.GetRequiredService<INotifications>();
    }

    [Fact]
    public void Every_INotifications_type_resolves_to_the_one_manager()
    {
        // The manager must be the same instance whether asked for by the unqualified, global or
        // Modules INotifications type.
        var manager = _provider.GetRequiredService<INotifications>();

        Assert.Same(manager, _provider.GetRequiredService<global::INotifications>());
        Assert.Same(manager, _provider.GetRequiredService<Modules.INotifications>());
    }

    [Fact]
    public async Task Line_posts_the_escaped_message_as_a_form_with_the_bearer_token()
    {
        // The text mixes non-ASCII characters, a space, & and %. The expected form body therefore
        // escapes each one: UTF-8 bytes as %XX, the space as %20, & as %26 and % as %25. The token
        // travels as a Bearer header.
        var result = await Notifications(AllChannels).SendAsync<ILineNotificationService>("成交 & 50%");

        Assert.True(result.IsSuccess);
        var request = Assert.Single(_handler.Requests);
        Assert.Equal((HttpMethod.Post, new Uri("https://notify-api.line.me/api/notify"), "Bearer line-token",
            "application/x-www-form-urlencoded", "message=%E6%88%90%E4%BA%A4%20%26%2050%25"), request);
    }

    [Fact]
    public async Task Telegram_posts_chat_id_and_text_to_the_bot_path()
    {
        var result = await Notifications(AllChannels).SendAsync<ITelegramNotificationService>("hello");

        Assert.True(result.IsSuccess);
        var request = Assert.Single(_handler.Requests);
        // The bot token goes into the path after "bot", and the chat id is sent as a JSON string;
        // there is no Authorization header.
        Assert.Equal((HttpMethod.Post, new Uri("https://api.telegram.org/bot123:bot/sendMessage"), null,
            "application/json", """{"chat_id":"-42","text":"hello"}"""), request);
    }

    [Fact]
    public async Task Teams_posts_text_to_the_webhook_url_from_the_settings()
    {
        var result = await Notifications(AllChannels).SendAsync<ITeamsNotificationService>("hello");

        Assert.True(result.IsSuccess);
        var request = Assert.Single(_handler.Requests);
        // The URL is taken straight from the settings, and the body is a JSON object holding only
        // text.
        Assert.Equal((HttpMethod.Post, new Uri(TeamsWebhookUrl), null, "application/json", """{"text":"hello"}"""), request);
    }

    [Fact]
    public async Task Broadcast_goes_on_past_a_failing_channel_and_skips_a_disabled_one()
    {
        // LINE is refused with 401 while every other host gets 200. Teams is disabled below, so
        // the broadcast must still succeed and record LINE then Telegram, with no Teams request.
        _answer = request => new HttpResponseMessage(
            request.RequestUri!.Host == "notify-api.line.me" ? HttpStatusCode.Unauthorized : HttpStatusCode.OK);

        var result = await Notifications(AllChannels with { EnableTeamsWebhook = false }).SendAsync("alert");

        Assert.True(result.IsSuccess);
        Assert.Equal(["notify-api.line.me", "api.telegram.org"], _handler.Requests.Select(r => r.Uri.Host));
    }

    [Fact]
    public async Task Typed_send_reports_a_channel_that_is_not_registered()
    {
        var result = await Notifications(AllChannels).SendAsync<IUnregisteredNotificationService>("hello");

        // The failure names the missing interface, and no request reaches the handler.
        Assert.True(result.IsFailure);
        Assert.Contains(nameof(IUnregisteredNotificationService), result.Error.Message);
        Assert.Empty(_handler.Requests);
    }

    /// <summary>
    /// Each channel meets four situations. Default settings leave it disabled, which counts as
    /// success with no request. Blank credentials fail with no request. A 400 answer, or a thrown
    /// HttpRequestException, fails after exactly one request.
    /// </summary>
    [Theory]
    [InlineData(typeof(ILineNotificationService), "disabled", true, 0)]
    [InlineData(typeof(ILineNotificationService), "no credentials", false, 0)]
    [InlineData(typeof(ILineNotificationService), "refused", false, 1)]
    [InlineData(typeof(ILineNotificationService), "thrown", false, 1)]
    [InlineData(typeof(ITelegramNotificationService), "disabled", true, 0)]
    [InlineData(typeof(ITelegramNotificationService), "no credentials", false, 0)]
    [InlineData(typeof(ITelegramNotificationService), "refused", false, 1)]
    [InlineData(typeof(ITelegramNotificationService), "thrown", false, 1)]
    [InlineData(typeof(ITeamsNotificationService), "disabled", true, 0)]
    [InlineData(typeof(ITeamsNotificationService), "no credentials", false, 0)]
    [InlineData(typeof(ITeamsNotificationService), "refused", false, 1)]
    [InlineData(typeof(ITeamsNotificationService), "thrown", false, 1)]
    public async Task A_channel_reports_disabled_as_success_and_missing_credentials_refusals_and_errors_as_failure(
        Type channel, string situation, bool succeeds, int requests)
    {
        var settings = situation switch
        {
            "disabled" => new UserSettings(),
            "no credentials" => AllChannels with { LineNotifyToken = " ", TelegramChatId = "", TeamsWebhookUrl = "" },
            _ => AllChannels,
        };
        _answer = situation == "thrown"
            ? _ => throw new HttpRequestException("connection refused")
            : _ => new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("invalid") };
        // Called only to write the settings; the channel itself is resolved below.
        Notifications(settings);

        // Resolves the channel by its interface type and sends through it directly, without the
        // manager.
        var result = await ((INotificationService)_provider.GetRequiredService(channel)).SendAsync("hello");

        Assert.Equal(succeeds, result.IsSuccess);
        Assert.Equal(requests, _handler.Requests.Count);
    }
}
