/*
 * Binds MultiCharts position columns by index: date-time, symbol, price, then net position.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local;

public class MultiChartsPositionMapper : RawDataMapper<MultiChartsPositionRawData>
{
    public MultiChartsPositionMapper()
    {
        Map(data => data.DateTime, 0);
        Map(data => data.Symbol, 1);
        Map(data => data.Price, 2);
        Map(data => data.NetPosition, 3); // 淨持倉 (正: 做多, 負: 做空)
    }
}
