namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// 策略接口：定义一种具体的合约映射方式
/// </summary>
public interface ISymbolMappingStrategy
{
    /// <summary>
    /// 判断当前策略是否能处理该合约
    /// </summary>
    bool CanHandle(string symbol);

    /// <summary>
    /// 执行映射
    /// </summary>
    string Map(string symbol, bool mapToSymbolRoot);
}
