/*
 * Turns one row of TradingView trade-history columns into a trade object that cannot be changed
 * from outside. FromFields first checks that the row has exactly FieldCount columns. It then
 * parses the id, time, price and quantity in that order and returns the first failure as a Result
 * instead of throwing. The trade type in column 1 sets the sign of the quantity. Columns 6 to 13
 * must be present but are never read.
 */
using System.Globalization;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Domain;

public sealed class TradingViewHistoryTrade
{
    /// <summary>
    /// The count must match exactly, so a row with one extra trailing column is rejected just like
    /// a short one.
    /// </summary>
    public const int FieldCount = 14;

    public int TradeId { get; private set; }

    public string TradeType { get; private set; }

    public string Signal { get; private set; }

    public DateTime Time { get; private set; }

    public double Price { get; private set; }

    public int Quantity { get; private set; }

    private TradingViewHistoryTrade(
        int tradeId,
        string tradeType,
        string signal,
        DateTime time,
        double price,
        int quantity)
    {
        TradeId = tradeId;
        TradeType = tradeType;
        Signal = signal;
        Time = time;
        Price = price;
        Quantity = quantity;
    }

    /// <summary>
    /// Columns 0, 3, 4 and 5 are parsed, and columns 1 and 2 are stored as raw text.
    /// </summary>
    public static Result<TradingViewHistoryTrade> FromFields(string[] fields)
    {
        if (fields.Length != FieldCount)
        {
            return Result<TradingViewHistoryTrade>.Failure(
                Error.Invalid(
                    $"TradingView交易明細格式錯誤. 應為{FieldCount}欄位, 實際為{fields.Length}欄位."));
        }

        // Each step returns on failure before the next one runs, so only the first bad column is
        // reported.
        var tradeIdResult = ParseInt(fields[0]);
        if (tradeIdResult.IsFailure)
        {
            return Result<TradingViewHistoryTrade>.Failure(tradeIdResult.Error);
        }

        var timeResult = ParseDateTime(fields[3]);
        if (timeResult.IsFailure)
        {
            return Result<TradingViewHistoryTrade>.Failure(timeResult.Error);
        }

        var priceResult = ParsePrice(fields[4]);
        if (priceResult.IsFailure)
        {
            return Result<TradingViewHistoryTrade>.Failure(priceResult.Error);
        }

        var quantityResult = ParseInt(fields[5]);
        if (quantityResult.IsFailure)
        {
            return Result<TradingViewHistoryTrade>.Failure(quantityResult.Error);
        }

        // 根據交易類型調整數量正負號
        var parsedQuantity = quantityResult.Value;
        // Example: a quantity of 2 is stored as -2 for 進場做空 and as 2 for the matching 出場做空, so
        // entries and exits add up to a net position of zero. Any unlisted type keeps the parsed
        // value.
        var quantity = fields[1] switch
        {
            "進場做空" => -parsedQuantity, // 做空為負
            "出場做空" => parsedQuantity, // 平倉為正
            "進場做多" => parsedQuantity, // 做多為正
            "出場做多" => -parsedQuantity, // 平倉為負
            _ => parsedQuantity
        };

        return Result<TradingViewHistoryTrade>.With(
            new TradingViewHistoryTrade(
                tradeIdResult.Value,
                fields[1],
                fields[2],
                timeResult.Value,
                priceResult.Value,
                quantity));
    }

    private static Result<int> ParseInt(string value)
    {
        // Parses with the current culture and integer style, so a value with a thousands separator
        // such as "1,000" fails here, even though ParsePrice accepts commas.
        return !int.TryParse(value, out var result)
            ? Result<int>.Failure(Error.Invalid($"無法解析整數: {value}"))
            : Result<int>.With(result);
    }

    private static Result<DateTime> ParseDateTime(string value)
    {
        // Needs exactly four-digit year, two-digit month, day, hour and minute; a value with
        // seconds fails. The null provider means the current culture, and the result has an
        // unspecified Kind.
        return !DateTime.TryParseExact(
            value,
            "yyyy-MM-dd HH:mm",
            null,
            DateTimeStyles.None,
            out var result)
            ? Result<DateTime>.Failure(Error.Invalid($"無法解析日期時間: {value}"))
            : Result<DateTime>.With(result);
    }

    private static Result<double> ParseDouble(string value)
    {
        // Parses with the current culture's number format.
        return double.TryParse(value, out var result)
            ? Result<double>.With(result)
            : Result<double>.Failure(Error.Invalid($"無法解析小數: {value}"));
    }

    private static Result<double> ParsePrice(string value)
    {
        // Remove quotes and commas from price (e.g., "22,250.000" -> "22250.000")
        var cleaned = value.Trim('"').Replace(",", string.Empty);
        // Example: the quoted "22,250.000" is trimmed and stripped of commas to 22250.000 before
        // parsing.
        return ParseDouble(cleaned);
    }
}
