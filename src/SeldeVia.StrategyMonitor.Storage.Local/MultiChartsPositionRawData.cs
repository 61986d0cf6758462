/*
 * Holds one position row as text. FileMonitoringService parses DateTime, Price and NetPosition
 * into typed values.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class MultiChartsPositionRawData : IRawData
{
    public string DateTime { get; set; } = string.Empty;

    public string Symbol { get; set; } = string.Empty;

    public string NetPosition { get; set; } = string.Empty;

    public string Price { get; set; } = string.Empty;
}
