/*
 * Checks the raw data parser on its own. Parse builds a parser through RawDataParserBuilder with
 * one mapper and parses one comma-separated line, showing how each mapper places columns onto its
 * raw data properties. The last two tests cover failures of the parser and builder, and the path
 * rule of FileWatcherBuilder.WatchingTo.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

public sealed class RawDataParsingTests
{
    private static T Parse<T>(IRawDataMapper<T> mapper, string line) where T : class, IRawData, new()
        => new RawDataParserBuilder<T>().WithMapper(mapper).Build().Parse(line);

    [Fact]
    public void The_signal_wall_query_string_column_becomes_a_dictionary()
    {
        // The sixth column is a query string: pairs split on & and =, and values are
        // percent-decoded, so note=a%20b becomes "a b".
        var data = Parse(new SignalWallMapper(), "2025-06-10 09:00,TXF1,S-7,breakout,order,side=buy&qty=2&note=a%20b");

        Assert.Equal(("2025-06-10 09:00", "TXF1", "S-7", "breakout", "order"), (data.DateTime, data.Symbol, data.SignalId, data.Message, data.SignalDataType));
        Assert.Equal(new Dictionary<string, string> { ["side"] = "buy", ["qty"] = "2", ["note"] = "a b" }, data.SignalData);
    }

    [Fact]
    public void Each_mapper_places_the_columns_in_its_own_order()
    {
        var xq = Parse(new XQTransactionMapper(), "2025-06-10,2330.TW,S1,Buy,2,601.5,590,620");
        // The six-column mapper puts the strategy id last, unlike the eight-column mapper, which
        // takes it from the third column.
        var xqSix = Parse(new XQTransactionMapper.SixColumns(), "2025-06-10,2330.TW,Sell,1,602,S1");
        var trade = Parse(new MultiChartsTransactionMapper(), "R1,1,T9,TXF1,09:00,1,22000,13:30,-1,22050");

        Assert.Equal(("S1", "Buy", "601.5", "590", "620"), (xq.StrategyId, xq.TradeType, xq.Price, xq.Sl, xq.Tp));
        Assert.Equal(("S1", "Sell", "1", "602"), (xqSix.StrategyId, xqSix.TradeType, xqSix.Quantity, xqSix.Price));
        Assert.Equal(("R1", "TXF1", "22000", "-1", "22050"), (trade.RoundId, trade.Symbol, trade.EntryPrice, trade.ExitPosition, trade.ExitPrice));
    }

    [Fact]
    public void Parsing_fails_without_a_mapper_or_with_more_fields_than_mapped()
    {
        // A parser made without a mapper throws only when Parse runs, while the builder refuses at
        // Build; five fields against a four-column mapper are out of range.
        Assert.Throws<ArgumentNullException>(() => new RawDataParser<MultiChartsPositionRawData>().Parse("a,b,c,d"));
        Assert.Throws<InvalidOperationException>(() => new RawDataParserBuilder<MultiChartsPositionRawData>().Build());
        Assert.Throws<ArgumentOutOfRangeException>(() => Parse(new MultiChartsPositionMapper(), "a,b,c,d,e"));
    }

    [Theory]
    [InlineData("/tmp/positions")]
    [InlineData("positions")]
    [InlineData(@"\\server\share")]
    [InlineData(@"C:/positions")]
    public void The_watcher_accepts_only_drive_letter_paths(string path)
    {
        // Each case lacks a drive letter followed by a backslash: a Unix path, a relative name, a
        // UNC share and a forward-slash path.
        Assert.Throws<InvalidOperationException>(() => new FileWatcherBuilder<MultiChartsPositionRawData>().WatchingTo(path));
    }
}
