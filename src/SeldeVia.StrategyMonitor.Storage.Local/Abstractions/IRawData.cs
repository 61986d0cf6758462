namespace SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

/// <summary>
/// 原始資料標記介面：檔案中一行文字解析後的資料物件
/// </summary>
public interface IRawData
{
}
