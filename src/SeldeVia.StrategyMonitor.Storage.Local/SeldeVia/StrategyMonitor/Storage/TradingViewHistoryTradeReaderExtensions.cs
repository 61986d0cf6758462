/*
 * Registers the TradingView trade reader as scoped, so each DI scope resolves its own instance.
 */
using SeldeVia.StrategyMonitor.Domain.Abstractions;

using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Storage;

public static class TradingViewHistoryTradeReaderExtensions
{
    public static IServiceCollection AddTradingViewHistoryTradeReader(
        this IServiceCollection services)
    {
        return services.AddScoped<ITradingViewHistoryTradeReader, TradingViewHistoryTradeReader>();
    }
}
