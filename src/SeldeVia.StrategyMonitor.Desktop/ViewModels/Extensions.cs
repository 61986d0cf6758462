/*
 * Formats an execution notification as multi-line text: a leading newline, then one labelled field
 * per line, with the timestamp converted to local time.
 */
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels
{
    internal static class Extensions
    {
        public static string AsLineNotification(this ExecutionNotification execution)
        {
            // Any PositionType other than "O", and any Bs other than "B", including null, gets the
            // second label.
            var positionType = execution.PositionType == "O" ? "開倉" : "平倉";

            var buySell = execution.Bs == "B" ? "買進" : "賣出";

            var notification = $"\n";
            notification += $"時間: {execution.Datetime.ToLocalTime():yyyy-MM-dd HH:mm:ss}\n";
            notification += $"策略編號: {execution.StrategyId}\n";
            notification += $"名稱: {execution.DisplayName}\n";
            notification += $"商品: {execution.Symbol}\n";
            notification += $"倉位別: {positionType}\n";
            notification += $"買賣別: {buySell}\n";
            notification += $"成交量: {execution.Qty}\n";
            notification += $"成交價: {execution.Price}\n";
            return notification;
        }
    }
}
