/*
 * Fallback mapping that accepts every symbol and returns it unchanged, whatever the root flag is.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class DefaultSymbolMappingStrategy
{
    public sealed class PassThrough : ISymbolMappingStrategy
    {
        public bool CanHandle(string symbol) => true;
        public string Map(string symbol, bool mapToSymbolRoot) => symbol;
    }
}
