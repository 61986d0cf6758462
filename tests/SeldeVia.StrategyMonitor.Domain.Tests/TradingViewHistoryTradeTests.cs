/*
 * Tests TradingViewHistoryTrade.FromFields, which turns one history CSV row, already split into
 * fields, into a trade or an Invalid error. The constructor fixes the current culture to invariant
 * so that the expected number and date parses hold on any machine. Row fills a row of the required
 * FieldCount, with the first six fields set to valid values, and each test overrides one of them.
 */
using System.Globalization;
using SeldeVia.SharedKernel;
using SeldeVia.StrategyMonitor.Domain;

namespace SeldeVia.StrategyMonitor.Domain.Tests;

public sealed class TradingViewHistoryTradeTests
{
    public TradingViewHistoryTradeTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    private static string[] Row(string type = "進場做多", string id = "7", string time = "2024-03-05 09:15",
        string price = "\"22,250.000\"", string quantity = "2")
    {
        // Every field beyond the first six stays empty; only the count must match.
        var fields = Enumerable.Repeat(string.Empty, TradingViewHistoryTrade.FieldCount).ToArray();
        fields[0] = id;
        fields[1] = type;
        fields[2] = "Long";
        fields[3] = time;
        fields[4] = price;
        fields[5] = quantity;
        return fields;
    }

    [Fact]
    public void FromFields_parses_a_row_and_strips_quotes_and_thousands_separators()
    {
        var result = TradingViewHistoryTrade.FromFields(Row());

        Assert.True(result.IsSuccess);
        var trade = result.Value;
        Assert.Equal(7, trade.TradeId);
        Assert.Equal("Long", trade.Signal);
        Assert.Equal(new DateTime(2024, 3, 5, 9, 15, 0), trade.Time);
        // The quoted "22,250.000" loses its quotes and thousands separator and parses as 22250.
        Assert.Equal(22250d, trade.Price);
        Assert.Equal(2, trade.Quantity);
    }

    /// <summary>
    /// The quantity 2 is negated for two of the named types and stays positive for the others,
    /// including a type FromFields does not know.
    /// </summary>
    [Theory]
    [InlineData("進場做空", -2)]
    [InlineData("出場做空", 2)]
    [InlineData("進場做多", 2)]
    [InlineData("出場做多", -2)]
    [InlineData("其他", 2)]
    public void FromFields_signs_the_quantity_by_trade_type(string type, int expected)
    {
        Assert.Equal(expected, TradingViewHistoryTrade.FromFields(Row(type)).Value.Quantity);
    }

    [Fact]
    public void FromFields_refuses_a_row_with_the_wrong_field_count()
    {
        // Thirteen fields fail as Invalid, and the message includes the count received.
        var result = TradingViewHistoryTrade.FromFields(Row().Take(13).ToArray());

        Assert.True(result.IsFailure);
        Assert.Equal(ErrorType.Invalid, result.Error.Type);
        Assert.Contains("13", result.Error.Message);
    }

    /// <summary>
    /// Each case breaks one field: a non-numeric id, a time with seconds, a non-numeric price or a
    /// fractional quantity. The error message ends with the offending text.
    /// </summary>
    [Theory]
    [InlineData("x", "2024-03-05 09:15", "100", "1", "x")]
    [InlineData("1", "2024-03-05 09:15:30", "100", "1", "2024-03-05 09:15:30")]
    [InlineData("1", "2024-03-05 09:15", "abc", "1", "abc")]
    [InlineData("1", "2024-03-05 09:15", "100", "1.5", "1.5")]
    public void FromFields_reports_the_first_field_that_does_not_parse(
        string id, string time, string price, string quantity, string reported)
    {
        var result = TradingViewHistoryTrade.FromFields(Row(id: id, time: time, price: price, quantity: quantity));

        Assert.True(result.IsFailure);
        Assert.EndsWith(reported, result.Error.Message);
    }
}
