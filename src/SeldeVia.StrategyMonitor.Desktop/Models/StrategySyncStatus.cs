/*
 * Four fixed Traditional Chinese text constants naming strategy synchronization states.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public static class StrategySyncStatus
{
	public const string UnSynced = "未同步";
	public const string Diff = "不一致";
	public const string Synced = "已同步";
	public const string FileNotFound = "找不到檔案";
}
