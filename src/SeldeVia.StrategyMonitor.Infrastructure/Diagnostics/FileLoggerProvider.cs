using System.IO;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;

/// <summary>
/// 純文字檔 log:每筆一行(例外附上完整 stack trace),寫入 ContentRoot 下的 logs/&lt;日期&gt;.log。
/// </summary>
public sealed class FileLoggerProvider : ILoggerProvider
{
    private readonly object _gate = new();

    public FileLoggerProvider(IHostEnvironment hostEnvironment)
    {
        LogsPath = Path.Combine(hostEnvironment.ContentRootPath, "logs");
    }

    public string LogsPath { get; }

    public ILogger CreateLogger(string categoryName) => new FileLogger(this, categoryName);

    public void Dispose()
    {
    }

    private void Write(string text)
    {
        lock (_gate)
        {
            Directory.CreateDirectory(LogsPath);
            File.AppendAllText(Path.Combine(LogsPath, $"{DateTime.Now:yyyy-MM-dd}.log"), text);
        }
    }

    private sealed class FileLogger(FileLoggerProvider provider, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{logLevel}] {category}: {formatter(state, exception)}{Environment.NewLine}";
            provider.Write(exception is null ? line : line + exception + Environment.NewLine);
        }
    }
}
