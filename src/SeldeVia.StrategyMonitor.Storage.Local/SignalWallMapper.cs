/*
 * Holds one signal line as five text columns plus a sixth column of key/value pairs, and a mapper
 * that binds them by position.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class SignalWallRawData : IRawData
{
    public string                      DateTime       { get; set; } = string.Empty;
    public string                      Symbol         { get; set; } = string.Empty;
    public string                      SignalId       { get; set; } = string.Empty;
    public string                      Message        { get; set; } = string.Empty;
    public string                      SignalDataType { get; set; } = string.Empty;
    public Dictionary<string, string>  SignalData     { get; set; } = new();
}

public class SignalWallMapper : RawDataMapper<SignalWallRawData>
{
    public SignalWallMapper()
    {
        Map(data => data.DateTime, 0);
        Map(data => data.Symbol, 1);
        Map(data => data.SignalId, 2);
        Map(data => data.Message, 3);
        Map(data => data.SignalDataType, 4);
        // The sixth field is read as a query string: "qty=2&side=buy" fills SignalData with qty
        // and side. The field cannot contain commas, because the line is split on commas first.
        MapQueryString(data => data.SignalData, 5);
    }
}
