using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;   // ← 為了 IRawData

namespace SeldeVia.StrategyMonitor.Storage.Local;

public sealed class XQTransactionRawData : IRawData
{
    public string StrategyId
    {
        get; set;
    } = string.Empty;

    public string DateTime
    {
        get; set;
    } = string.Empty;

    public string Symbol
    {
        get; set;
    } = string.Empty;

    public string TradeType
    {
        get; set;
    } = string.Empty;

    public string Quantity
    {
        get; set;
    } = string.Empty;

    public string Price
    {
        get; set;
    } = string.Empty;

    public string Sl
    {
        get; set;
    } = string.Empty;

    public string Tp
    {
        get; set;
    } = string.Empty;
}

public partial class XQTransactionMapper
{
    /// <summary>
    /// The six-column format of an XQ execution line. The column order differs from the property
    /// order: StrategyId comes last, in the sixth column.
    /// </summary>
    public sealed class SixColumns : RawDataMapper<XQTransactionRawData>
    {
        public SixColumns()
        {
            Map(data => data.DateTime, 0);       // 第一欄 → RawData.DateTime
            Map(data => data.Symbol, 1);       // 第二欄 → RawData.Symbol
            Map(data => data.TradeType, 2);       // 第三欄 → RawData.TradeType
            Map(data => data.Quantity, 3);       // 第四欄 → RawData.Quantity
            Map(data => data.Price, 4);       // 第五欄 → RawData.Price
            Map(data => data.StrategyId, 5);       // 第六欄 → RawData.StrategyId
        }
    }
}
