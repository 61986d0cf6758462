/*
 * Reads a TradingView trade export as UTF-8, comma-delimited CSV and skips its first line as a
 * header. Every row must have exactly FieldCount fields, and each row is converted through
 * TradingViewHistoryTrade.FromFields. The call returns either all trades or one error.
 */
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualBasic.FileIO;

using System.Text;

namespace SeldeVia.StrategyMonitor.Storage;

internal sealed class TradingViewHistoryTradeReader : ITradingViewHistoryTradeReader
{
    public Result<IEnumerable<TradingViewHistoryTrade>> ReadAll(string path)
    {
        using var parser = new TextFieldParser(path, Encoding.UTF8);
        parser.TextFieldType = FieldType.Delimited;
        parser.SetDelimiters(",");

        // 跳過 header
        if (!parser.EndOfData)
        {
            // For an empty file this is skipped, and the result is an empty successful list.
            _ = parser.ReadLine();
        }

        var records = new List<Result<TradingViewHistoryTrade>>();

        while (!parser.EndOfData)
        {
            string[] fields = parser.ReadFields();

            // A wrong field count stops reading at once. Conversion errors are collected instead,
            // and only the first one is reported after the loop.
            if (fields is null || fields.Length != TradingViewHistoryTrade.FieldCount)
            {
                return Result<IEnumerable<TradingViewHistoryTrade>>.Failure(
                    Error.Invalid($"TradingView交易明細格式錯誤. 應為{TradingViewHistoryTrade.FieldCount}欄位, 實際為{fields?.Length ?? 0}欄位."));
            }

            records.Add(TradingViewHistoryTrade.FromFields(fields));
        }

        // 若有任何錯誤，回傳第一個錯誤
        if (records.Any(r => r.IsFailure))
        {
            return Result<IEnumerable<TradingViewHistoryTrade>>.Failure(
                records.First(r => r.IsFailure).Error!);
        }

        // 成功回傳所有資料
        return Result<IEnumerable<TradingViewHistoryTrade>>.With(records.Select(r => r.Value!).ToList());
    }
}
