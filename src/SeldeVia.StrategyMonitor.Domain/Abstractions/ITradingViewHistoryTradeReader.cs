using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Domain.Abstractions;

/// <summary>
/// Reads the trades of a TradingView trade-history file.
/// </summary>
public interface ITradingViewHistoryTradeReader
{
    Result<IEnumerable<TradingViewHistoryTrade>> ReadAll(string path);
}
