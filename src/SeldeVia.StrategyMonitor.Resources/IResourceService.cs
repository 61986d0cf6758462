using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Resources;

/// <summary>
/// 資源服務介面
/// </summary>
public interface IResourceService
{
    /// <summary>
    /// 列出指定使用者的所有策略及最後一筆日誌
    /// </summary>
    Task<Result<IEnumerable<StrategyWithLastLogResponse>>> ListStrategiesByUserAsync(
        string username,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 分頁取得策略的最新交易紀錄
    /// </summary>
    Task<Result<Paged<TransactionResponse>>> ListStrategyTransactionsAsync(
        int strategyId,
        DateTime start,
        DateTime end,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 清除指定策略的交易紀錄
    /// </summary>
    Task<Result> ClearStrategyTransactionsAsync(
        int strategyId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 建立內部訂單歷史紀錄
    /// </summary>
    Task<Result> CreateInternalOrderHistoryAsync(
        int strategyId,
        IEnumerable<CreateInternalOrderRequest> orders,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 刪除策略及其相關歷史資料
    /// </summary>
    /// <param name="strategyId">策略 ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>成功或失敗的結果</returns>
    Task<Result> DeleteStrategyAsync(
        int strategyId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 取得所有可用的期貨商品設定
    /// </summary>
    Task<Result<IEnumerable<InstrumentResponse>>> ListInstrumentsAsync(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 指定基底位址，產生自定位址的服務實體
    /// </summary>
    IResourceService WithBaseAddress(string address);

    /// <summary>
    /// 指定 Bearer 驗證令牌，產生自定 Header 的服務實體
    /// </summary>
    IResourceService WithBearerToken(string token);

    /// <summary>
    /// 分頁取得策略倉位變更記錄
    /// </summary>
    /// <param name="strategyId">策略 ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    Task<Result<Paged<PositionChangeLogResponse>>> ListPositionChangeLogsAsync(
        int strategyId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 取得策略列表
    /// </summary>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>策略列表</returns>
    Task<Result<IEnumerable<StrategyResponse>>> ListStrategiesAsync(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 根據策略 Id 更新對應策略內容
    /// </summary>
    /// <param name="strategyId">策略 ID</param>
    /// <param name="request">新的策略資訊</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>成功或失敗的結果</returns>
    Task<Result<StrategyResponse>> UpdateStrategyAsync(
        int strategyId,
        UpdateStrategyRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 建立新策略
    /// </summary>
    /// <param name="request">新策略資訊</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>成功或失敗的結果</returns>
    Task<Result<StrategyResponse>> CreateStrategyAsync(
        CreateStrategyRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 用帳號密碼取得確認後的驗證令牌
    /// </summary>
    /// <param name="username">使用者名稱</param>
    /// <param name="password">密碼</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>驗證令牌</returns>
    Task<Result<TokenResponse>> GetTokenAsync(
        string username,
        string password,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 下單
    /// </summary>
    Task<Result<OrderPlacedResponse>> PlaceOrderAsync(
        int strategyId,
        PlaceOrderRequest request,
        CancellationToken cancellationToken = default);
}
