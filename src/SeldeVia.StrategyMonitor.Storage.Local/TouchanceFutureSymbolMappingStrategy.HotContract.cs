/*
 * Maps Touchance hot-month symbols to root symbols by extracting the contract code and translating
 * Taiwan futures codes. Other codes pass through unchanged.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class TouchanceFutureSymbolMappingStrategy
{
    /// <summary>
    /// Touchance 熱門月 Symbol 格式: the text after the first dot, up to "HOT", names the contract.
    /// </summary>
    public sealed class HotContract : ISymbolMappingStrategy
    {
        public bool CanHandle(string symbol) => symbol.Contains("HOT");

        public string Map(string symbol, bool mapToSymbolRoot)
        {
            // Takes the second dot-separated part, then the text before "HOT". For "A.FITXHOT"
            // that gives "FITX", which maps to "TX". A symbol with no dot throws
            // IndexOutOfRangeException here, even though CanHandle accepted it.
            var symbolRoot = symbol.Split(".")[1];
            symbolRoot = symbolRoot.Split("HOT")[0].Trim();
            var mappedSymbolRoot = symbolRoot switch
            {
                "FITX"        => "TX",
                "FIMTX"       => "MTX",
                "FITE" or "ZEF" => "TE",
                "FITF" or "ZFF" => "TF",
                "TXF"         => "TX",
                "MXF"         => "MTX",
                "EXF"         => "TE",
                "FXF"         => "TF",
                _             => symbolRoot
            };

            return mapToSymbolRoot ? mappedSymbolRoot : mappedSymbolRoot + "-1";
        }
    }
}
