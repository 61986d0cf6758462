using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;

public static class LoggingBuilderExtensions
{
    /// <summary>
    /// 每筆 log 送到 Messenger(需已註冊 IMessenger)。
    /// </summary>
    public static ILoggingBuilder AddMessengerLogger(this ILoggingBuilder builder)
    {
        builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, MessengerLoggerProvider>());
        return builder;
    }

    /// <summary>
    /// 每筆 log 寫入 ContentRoot 下的 logs 資料夾。
    /// </summary>
    public static ILoggingBuilder AddFileLogger(this ILoggingBuilder builder)
    {
        builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, FileLoggerProvider>());
        return builder;
    }
}
