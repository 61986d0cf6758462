namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// Fallback that accepts every symbol and returns it as is, ignoring the root option.
/// </summary>
public class DefaultSymbolMappingStrategy : ISymbolMappingStrategy
{
    public bool CanHandle(string symbol) => true;
    public string Map(string symbol, bool mapToSymbolRoot) => symbol;
}
