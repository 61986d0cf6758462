namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// '@BSD Jun25 00 @' 轉換為 BSD
/// '@BSD Jul25 00 @' 為本月合約
/// '@BSD Sep25 00 @' 為指數型商品，例: '@SSF Sep25 00 @' 是 DRAM 期貨
/// </summary>
public partial class DefaultSymbolMappingStrategy : ISymbolMappingStrategy
{
    public bool CanHandle(string symbol) => symbol is ['@', _, _, _, ' ', .., '@'];

    public string Map(string symbol, bool mapToSymbolRoot)
    {
        // Returns the symbol unchanged when there is no space after index 5; with the root flag,
        // "@BSD Sep25 00 @" becomes "BSD".
        int secondSpace = symbol.IndexOf(' ', 5);
        if (secondSpace < 0)
        {
            return symbol;
        }

        return mapToSymbolRoot ? symbol[1..4] : symbol;
    }
}
