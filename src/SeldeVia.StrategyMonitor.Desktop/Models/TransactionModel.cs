/*
 * Holds one trade in display form and converts remote transaction responses into it, replacing
 * single-letter codes with display labels.
 */
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public sealed class TransactionModel
{
    public string Symbol { get; set; } = string.Empty;
    public double Price { get; set; }
    public DateTimeOffset DateTime { get; set; }
    public double Quantity { get; set; }
    public double Commission { get; set; }
    public double Tax { get; set; }
    public string TradeType { get; set; } = string.Empty;
    public string PositionType { get; set; } = string.Empty;
}

public static class TransactionModelMapping
{
    public static TransactionModel ToTransactionModel(this TransactionResponse response)
    {
        // PositionType "O" becomes 開倉 and "C" becomes 平倉, and Bs "B" becomes 買進 and "S" becomes
        // 賣出. Any other code, such as "X", is copied through unchanged.
        return new TransactionModel
        {
            DateTime = response.Datetime,
            Symbol = response.Symbol,
            Price = response.Price,
            Commission = response.Commission,
            Tax = response.Tax,
            Quantity = response.Qty,
            PositionType = response.PositionType == "O" ? "開倉" : response.PositionType == "C" ? "平倉" : response.PositionType,
            TradeType = response.Bs == "B" ? "買進" : response.Bs == "S" ? "賣出" : response.Bs,
        };
    }
}
