using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules;

/// <summary>
/// 通知服务接口
/// </summary>
public interface INotificationService
{
    /// <summary>
    /// 是否启用
    /// </summary>
    bool IsEnabled();

    /// <summary>
    /// 异步发送通知
    /// </summary>
    /// <param name="content">通知内容</param>
    /// <param name="cancellationToken">取消标记</param>
    /// <returns>是否成功</returns>
    Task<Result> SendAsync(string content, CancellationToken cancellationToken = default);
}
