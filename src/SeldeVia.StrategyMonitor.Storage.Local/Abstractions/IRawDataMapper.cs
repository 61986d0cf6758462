namespace SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

/// <summary>
/// 数据映射器
/// </summary>
/// <typeparam name="TRawData"></typeparam>
public interface IRawDataMapper<TRawData> where TRawData : class, IRawData, new()
{
    /// <summary>
    /// 将字符串字段映射成数据对象
    /// </summary>
    /// <param name="fields">字段数组</param>
    /// <returns>数据对象</returns>
    TRawData MapData(string[] fields);
}
