/*
 * Accepts K-Way symbols containing "@@"; with the root flag, their first two characters are
 * dropped.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class KWaySymbolMappingStrategy : ISymbolMappingStrategy
{
    public bool CanHandle(string symbol) => symbol.Contains("@@");
    public string Map(string symbol, bool mapToSymbolRoot)
    {
        // With the root flag, "@@C10FC @" becomes "C10FC @".
        return mapToSymbolRoot ? symbol[2..] : symbol;
    }
}
