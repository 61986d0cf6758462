namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// 對應 Touchance 富邦期貨的 Symbol 格式。
/// <para>
/// '@BSD Jun25 00 @'
/// '@BSD Jul25 00 @'
/// '@BSD Sep25 00 @'
/// </para>
/// </summary>
public partial class TouchanceFutureSymbolMappingStrategy : ISymbolMappingStrategy
{
    public bool CanHandle(string symbol) => symbol is ['@', _, _, _, ' ', .., '@'];

    public string Map(string symbol, bool mapToSymbolRoot)
    {
        // Without a second space after index 5 the symbol is returned unchanged.
        int secondSpace = symbol.IndexOf(' ', 5);
        if (secondSpace < 0)
        {
            return symbol;
        }

        // With the root flag, the three characters after '@' are kept: "@BSD Jun25 00 @" becomes
        // "BSD".
        return mapToSymbolRoot ? symbol[1..4] : symbol;
    }
}
