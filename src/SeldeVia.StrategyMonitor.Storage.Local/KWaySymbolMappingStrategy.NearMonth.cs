/*
 * Maps K-Way near-month codes through a fixed table, e.g. "NQ1" to "NQ". It returns unknown codes
 * as given and appends "-1" unless only the root is wanted.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class KWaySymbolMappingStrategy
{
    /// <summary>
    /// K-Way 近月連續合約格式，例: 'TXF1'、'NQ1'。
    /// </summary>
    public sealed class NearMonth : ISymbolMappingStrategy
    {
        /// <summary>
        /// Accepts any symbol that has a '1' anywhere, including codes missing from the table. Map
        /// returns those as is, plus "-1" unless the root is wanted.
        /// </summary>
        public bool CanHandle(string symbol) => symbol.Contains('1');

        public string Map(string symbol, bool mapToSymbolRoot)
        {
            var mappedSymbolRoot = symbol switch
            {
                "TXF1" => "TX",
                "MXF1" => "MTX",
                "EXF1" => "TE",
                "FXF1" => "TF",
                "NQ1" => "NQ",
                "MNQ1" => "MNQ",
                "ES1" => "ES",
                "MES1" => "MES",
                "YM1" => "YM",
                "MYM1" => "MYM",
                "HI1" => "HSI",
                "MHI1" => "MSI",
                "GC1" => "GC",
                "CL1" => "CL",
                _ => symbol
            };

            return mapToSymbolRoot ? mappedSymbolRoot : mappedSymbolRoot + "-1";
        }
    }
}
