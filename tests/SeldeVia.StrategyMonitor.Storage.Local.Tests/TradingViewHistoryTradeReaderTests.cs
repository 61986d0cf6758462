/*
 * Checks ITradingViewHistoryTradeReader.ReadAll on a temporary CSV that starts with the
 * fourteen-column header. Row builds one data row with fixed values after the quantity, including
 * a quoted profit field that contains a comma. The reader is resolved from a scope of its own
 * provider, and Dispose deletes the file.
 */
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using SeldeVia.StrategyMonitor.Domain.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

public sealed class TradingViewHistoryTradeReaderTests : IDisposable
{
    private const string Header = "交易 #,類型,訊號,日期/時間,價格 TWD,合約,獲利 TWD,獲利 %,累計獲利 TWD,累計獲利 %,執行期間 TWD,執行期間 %,回撤 TWD,回撤 %";
    private readonly string _path = Path.GetTempFileName();
    private readonly ITradingViewHistoryTradeReader _reader;

    public TradingViewHistoryTradeReaderTests()
    {
        // Invariant culture keeps decimal parsing in this thread from following the machine's
        // culture, so "22,250.000" reads as 22250.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        _reader = new ServiceCollection().AddTradingViewHistoryTradeReader().BuildServiceProvider()
            .CreateScope().ServiceProvider.GetRequiredService<ITradingViewHistoryTradeReader>();
    }

    public void Dispose() => File.Delete(_path);

    /// <summary>
    /// The quoted "1,000" field must count as one column, or the row would have fifteen fields
    /// instead of fourteen.
    /// </summary>
    private static string Row(string id, string type, string time, string price, string quantity = "2")
        => $"{id},{type},Long,{time},{price},{quantity},\"1,000\",0.5,1000,0.5,10,0.1,5,0.01";

    [Fact]
    public void A_csv_with_quoted_prices_becomes_trades()
    {
        // The entry row gives quantity 2 and the exit row gives -2 from the same quantity column,
        // so the trade type sets the sign.
        File.WriteAllLines(_path, [Header, Row("1", "進場做多", "2024-03-05 09:15", "\"22,250.000\""), Row("1", "出場做多", "2024-03-05 13:30", "\"22,300.5\"")]);

        var trades = _reader.ReadAll(_path).Value.ToList();

        Assert.Equal([(22250d, 2, new DateTime(2024, 3, 5, 9, 15, 0)), (22300.5d, -2, new DateTime(2024, 3, 5, 13, 30, 0))],
            trades.Select(t => (t.Price, t.Quantity, t.Time)));
    }

    [Theory]
    [InlineData("1,進場做多,Long,2024-03-05 09:15,100,2", "應為14欄位, 實際為6欄位")]
    [InlineData("2,出場做多,Long,2024-03-05 13:30,abc,2,0,0,0,0,0,0,0,0", "無法解析小數: abc")]
    [InlineData("x,出場做多,Long,2024-03-05 13:30,100,2,0,0,0,0,0,0,0,0", "無法解析整數: x")]
    public void A_bad_row_fails_the_whole_file_with_its_error(string badRow, string error)
    {
        // A good row comes first, so the failure shows that one bad row fails the whole file. The
        // cases are: six columns, a price that isn't a decimal, and an id that isn't an integer.
        File.WriteAllLines(_path, [Header, Row("1", "進場做多", "2024-03-05 09:15", "100"), badRow]);

        var result = _reader.ReadAll(_path);

        Assert.True(result.IsFailure);
        // TrimEnd('.') lets the message end with or without a period.
        Assert.EndsWith(error, result.Error.Message.TrimEnd('.'));
    }
}
