namespace SeldeVia.StrategyMonitor.Desktop.Models;

using CommunityToolkit.Mvvm.ComponentModel;

/// <summary>
/// 單一欄位在「欄位設定」面板中的可見性模型。
/// 暴露給 ViewModel 的 <see cref="System.Collections.ObjectModel.ObservableCollection{T}"/>
/// 使用,使 UI 開關 <c>IsVisible</c> 時即時生效。
/// </summary>
public sealed partial class ColumnVisibility : ObservableObject
{
    /// <summary>
    /// 初始化 <see cref="ColumnVisibility"/>。
    /// </summary>
    /// <param name="metadata">欄位的靜態資訊(來自 <see cref="StrategyColumnRegistry"/>)。</param>
    /// <param name="isVisible">具使用者自訂後的可見性狀態。</param>
    public ColumnVisibility(StrategyColumn metadata, bool isVisible)
    {
        // Key, Header and Group are taken once here; later changes to the metadata object are not
        // reflected.
        this.Key = metadata.Key;
        this.Header = metadata.Header;
        this.Group = metadata.Group;
        // The backing field is set directly, so construction raises no PropertyChanged.
        this._isVisible = isVisible;
    }

    /// <summary>
    /// 欄位唯一 Key(= DataGridBoundColumn.SortMemberPath)。
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// 欄位顯示標頭。
    /// </summary>
    public string Header { get; }

    /// <summary>
    /// 欄位分組。
    /// </summary>
    public StrategyColumnGroup Group { get; }

    /// <summary>
    /// 是否可見(使用者切換生效)。
    /// </summary>
    [ObservableProperty]
    private bool _isVisible;
}
