/*
 * Backs a dialog where the user turns strategy table columns on and off. Load reads the saved
 * visible keys from the column settings service, pairs each column in StrategyColumnRegistry.All
 * with its visibility and sorts them into three fixed groups. The dialog then edits each
 * ColumnVisibility.IsVisible in place. Persist gathers the visible keys from every group and hands
 * them back to the service. Groups starts empty, so Load must run before Persist or
 * ResetToDefaultCommand has anything to act on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.Services;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class ColumnSettingsDialogViewModel : ViewModel
{
    private readonly IColumnSettingsService _columnSettingsService;

    public IRelayCommand ResetToDefaultCommand { get; }

    [ObservableProperty]
    public partial System.Collections.ObjectModel.ObservableCollection<ColumnGroupViewModel> Groups { get; set; } = [];

    public ColumnSettingsDialogViewModel(
        ILogger<ColumnSettingsDialogViewModel> logger,
        IColumnSettingsService columnSettingsService) : base(logger)
    {
        _columnSettingsService = columnSettingsService;

        // Reset marks every column in the current groups visible but saves nothing; the change is
        // kept only if Persist is called afterwards.
        ResetToDefaultCommand = new RelayCommand(() =>
        {
            foreach (var column in Groups.SelectMany(g => g.Columns))
            {
                column.IsVisible = true;
            }
        });
    }

    /// <summary>
    /// 讀取目前設定,建立分組。
    /// </summary>
    public void Load()
    {
        var visibleKeys = _columnSettingsService.LoadVisibleKeys();

        // A column starts visible only if its key is in the saved set, so a column whose key was
        // never saved starts hidden.
        var all = StrategyColumnRegistry.All
            .Select(meta => new ColumnVisibility(meta, visibleKeys.Contains(meta.Key)))
            .ToList();

        // Replacing the whole collection raises the Groups change notification. A column whose
        // group is not one of these three lands in no group, so Persist never saves it as visible.
        Groups = new System.Collections.ObjectModel.ObservableCollection<ColumnGroupViewModel>(new[]
        {
            BuildGroup(StrategyColumnGroup.Identity, all),
            BuildGroup(StrategyColumnGroup.Monitoring, all),
            BuildGroup(StrategyColumnGroup.Configuration, all),
        });
    }

    /// <summary>
    /// 把可見欄位 Key 集合寫回 service。
    /// </summary>
    public void Persist()
    {
        var keys = Groups
            .SelectMany(g => g.Columns)
            .Where(c => c.IsVisible)
            .Select(c => c.Key);

        _columnSettingsService.SaveVisibleKeys(keys);
    }

    private static ColumnGroupViewModel BuildGroup(StrategyColumnGroup group, IReadOnlyList<ColumnVisibility> allColumns)
    {
        // Any other enum value falls back to the member's own name as its label.
        var groupName = group switch
        {
            StrategyColumnGroup.Identity => "識別",
            StrategyColumnGroup.Monitoring => "監控",
            StrategyColumnGroup.Configuration => "設定",
            _ => group.ToString()
        };

        return new ColumnGroupViewModel(
            groupName,
            new System.Collections.ObjectModel.ObservableCollection<ColumnVisibility>(
                allColumns.Where(c => c.Group == group)));
    }
}

/// <summary>
/// UI 用的分組資料結構。
/// </summary>
public sealed class ColumnGroupViewModel
{
    public string GroupName { get; }
    public System.Collections.ObjectModel.ObservableCollection<ColumnVisibility> Columns { get; }

    public ColumnGroupViewModel(string groupName, System.Collections.ObjectModel.ObservableCollection<ColumnVisibility> columns)
    {
        GroupName = groupName;
        Columns = columns;
    }
}
