/*
 * Binds the eight XQ execution columns by index, DateTime through Tp. FileMonitoringService reads
 * every column except Sl and Tp.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public partial class XQTransactionMapper : RawDataMapper<XQTransactionRawData>
{
    public XQTransactionMapper()
    {
        Map(data => data.DateTime, 0);
        Map(data => data.Symbol, 1);
        Map(data => data.StrategyId, 2);
        Map(data => data.TradeType, 3);
        Map(data => data.Quantity, 4);
        Map(data => data.Price, 5);
        Map(data => data.Sl, 6);
        Map(data => data.Tp, 7);
    }
}
