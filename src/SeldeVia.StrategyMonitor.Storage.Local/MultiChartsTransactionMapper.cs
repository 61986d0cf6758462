/*
 * Holds one comma-separated MultiCharts trade line as ten text properties, and a mapper that binds
 * each column by position.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// Every value stays raw text. Columns a short line lacks keep the empty-string default.
/// </summary>
public sealed class MultiChartsTransactionRawData : IRawData
{
    public string RoundId       { get; set; } = string.Empty;
    public string TradeInRound  { get; set; } = string.Empty;
    public string TradeId       { get; set; } = string.Empty;
    public string Symbol        { get; set; } = string.Empty;
    public string EntryTime     { get; set; } = string.Empty;
    public string EntryPosition { get; set; } = string.Empty;
    public string EntryPrice    { get; set; } = string.Empty;
    public string ExitTime      { get; set; } = string.Empty;
    public string ExitPosition  { get; set; } = string.Empty;
    public string ExitPrice     { get; set; } = string.Empty;
}

public class MultiChartsTransactionMapper : RawDataMapper<MultiChartsTransactionRawData>
{
    /// <summary>
    /// MapData gives the nth field to the nth registered setter, so the order of these calls fixes
    /// the column layout. A line with more than ten fields throws.
    /// </summary>
    public MultiChartsTransactionMapper()
    {
        Map(data => data.RoundId,       0);
        Map(data => data.TradeInRound,  1);
        Map(data => data.TradeId,       2);
        Map(data => data.Symbol,        3);
        Map(data => data.EntryTime,     4);
        Map(data => data.EntryPosition, 5);
        Map(data => data.EntryPrice,    6);
        Map(data => data.ExitTime,      7);
        Map(data => data.ExitPosition,  8);
        Map(data => data.ExitPrice,     9);
    }
}
