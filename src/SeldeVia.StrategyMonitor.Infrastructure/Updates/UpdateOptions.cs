namespace SeldeVia.StrategyMonitor.Infrastructure.Updates;

/// <summary>
/// 更新設定:IsForced 由組態的 Updates 區段繫結,DistributionUrl 取自頂層的 DistributionUrl。
/// </summary>
public sealed class UpdateOptions
{
    public const string SectionName = "Updates";

    /// <summary>
    /// 為 true 時,更新對話框不可略過。
    /// </summary>
    public bool IsForced { get; set; }

    /// <summary>
    /// 發行位址;背景檢查先探測它是否可達。未設定時不檢查。
    /// </summary>
    public string? DistributionUrl { get; set; }
}
