namespace SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

/// <summary>
/// 数据解析器
/// </summary>
/// <typeparam name="TRawData">数据类型</typeparam>
public interface IRawDataParser<TRawData> where TRawData : class, IRawData, new()
{
    /// <summary>
    /// 附加数据映射器
    /// </summary>
    /// <param name="mapper">数据映射器</param>
    void AttachMapper(IRawDataMapper<TRawData> mapper);

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="line">文本行</param>
    /// <returns>数据对象</returns>
    TRawData Parse(string line);
}
