using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;

/// <summary>
/// 將每筆 log 以 <see cref="LogEntryMessage"/> 送到 Messenger(策略頁的 log 檢視訂閱它)。
/// </summary>
public sealed class MessengerLoggerProvider : ILoggerProvider
{
    /// <summary>
    /// 接收端處理訊息時自己寫的 log 不再轉送,避免無限遞迴。
    /// </summary>
    [ThreadStatic]
    private static bool _sending;

    private readonly IMessenger _messenger;

    public MessengerLoggerProvider(IMessenger messenger)
    {
        _messenger = messenger;
    }

    public ILogger CreateLogger(string categoryName) => new MessengerLogger(this, categoryName);

    public void Dispose()
    {
    }

    private void Send(LogEntry entry)
    {
        if (_sending)
        {
            return;
        }

        _sending = true;
        try
        {
            _messenger.Send(new LogEntryMessage(entry));
        }
        finally
        {
            _sending = false;
        }
    }

    private sealed class MessengerLogger(MessengerLoggerProvider provider, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (IsEnabled(logLevel))
            {
                provider.Send(new LogEntry(DateTimeOffset.Now, logLevel, category, formatter(state, exception), exception));
            }
        }
    }
}
