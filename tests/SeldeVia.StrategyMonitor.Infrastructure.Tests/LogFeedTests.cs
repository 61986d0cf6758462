/*
 * Checks that AddMessengerLogger sends a log entry through the registered IMessenger as a
 * LogEntryMessage carrying level, category, formatted message and exception, and that a warning
 * logged from inside a handler of that message is not sent again.
 */
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Tests;

public sealed class LogFeedTests
{
    [Fact]
    public void Every_log_entry_is_sent_as_a_LogEntryMessage_but_not_those_logged_while_handling_one()
    {
        var messenger = new StrongReferenceMessenger();
        using var services = new ServiceCollection()
            .AddSingleton<IMessenger>(messenger)
            .AddLogging(logging => logging.SetMinimumLevel(LogLevel.Trace).AddMessengerLogger())
            .BuildServiceProvider();
        var logger = services.GetRequiredService<ILogger<LogFeedTests>>();
        var received = new List<LogEntry>();
        messenger.Register<LogEntryMessage>(this, (_, m) =>
        {
            received.Add(m.Value);
            // As the Strategies page does when it cannot show an entry: this must not loop back.
            logger.LogWarning("dropped {Message}", m.Value.Message);
        });

        var error = new InvalidOperationException("boom");
        logger.LogError(error, "sync failed for {Strategy}", "S1");

        // Exactly one message: the error arrives, while the handler's own warning does not come
        // back.
        var entry = Assert.Single(received);
        Assert.Equal(LogLevel.Error, entry.Level);
        Assert.Equal(typeof(LogFeedTests).FullName, entry.Category);
        Assert.Equal("sync failed for S1", entry.Message);
        Assert.Same(error, entry.Exception);
    }
}
