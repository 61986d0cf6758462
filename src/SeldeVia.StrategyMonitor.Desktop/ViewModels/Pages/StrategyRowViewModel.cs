using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;

/// <summary>
/// 策略表的一列。屬性名稱即 <see cref="StrategyColumnRegistry"/> 各欄的 BindingPath;
/// 設定欄位取自伺服器的策略回應,監控欄位在此頁沒有資料來源,維持未同步 / 空值(顯示為 "—")。
/// </summary>
public sealed class StrategyRowViewModel
{
    public StrategyRowViewModel(StrategyResponse source)
    {
        Id = source.Id;
        Name = source.Name;
        DisplayName = source.DisplayName;
        SymbolRoot = source.SymbolRoot;
        BarInterval = source.BarInterval;
        BarType = source.BarType;
        Description = source.Description;
        MaxPosition = source.MaxPosition;
        InitialCapital = source.InitialCapital;
        Currency = source.Currency;
    }

    public int Id { get; }
    public string Name { get; }
    public string DisplayName { get; }
    public string SymbolRoot { get; }
    public string SyncStatus { get; } = StrategySyncStatus.UnSynced;
    public DateTimeOffset? ServerPositionChangedAt { get; }
    public DateTimeOffset? FileLastWrittenAt { get; }
    public int? ServerPosition { get; }
    public decimal? ServerPositionPrice { get; }
    public DateTimeOffset? FilePositionUpdatedAt { get; }
    public DateTime? BarTime { get; }
    public int? FilePosition { get; }
    public decimal? FilePrice { get; }
    public int BarInterval { get; }
    public string BarType { get; }
    public string Description { get; }
    public int MaxPosition { get; }
    public decimal InitialCapital { get; }
    public string Currency { get; }
}
