/*
 * Claims symbols containing "TWS" and returns the text before the first '.'. mapToSymbolRoot is
 * ignored.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public class Touchance4SpotSymbolMappingStrategy : ISymbolMappingStrategy
{
    public bool CanHandle(string symbol) => symbol.Contains("TWS");
    public string Map(string symbol, bool mapToSymbolRoot)
    {
        return symbol.Split('.')[0];
    }
}
