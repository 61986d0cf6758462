using System.Diagnostics.CodeAnalysis;

namespace SeldeVia.StrategyMonitor.Resources.Contracts;

/// <summary>
/// 修改策略請求
/// </summary>
public sealed record UpdateStrategyRequest
{
    /// <summary>策略名稱</summary>
    public required string Name { get; init; }

    /// <summary>顯示名稱</summary>
    public required string DisplayName { get; init; }

    /// <summary>期貨代碼</summary>
    public required string SymbolRoot { get; init; }

    /// <summary>策略描述</summary>
    public required string Description { get; init; }

    /// <summary>Bar 週期(分鐘)</summary>
    public required int BarInterval { get; init; }

    /// <summary>Bar 類型(Time)</summary>
    public required string BarType { get; init; }

    /// <summary>初始資金</summary>
    public required decimal InitialCapital { get; init; }

    /// <summary>最大持倉量</summary>
    public required int MaxPosition { get; init; }

    /// <summary>幣別</summary>
    public required string Currency { get; init; }
}
