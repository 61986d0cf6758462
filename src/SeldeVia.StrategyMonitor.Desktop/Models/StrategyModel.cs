/*
 * Holds one strategy's observable state for the desktop view. It keeps the server's position and
 * the position read from local files, both as text with their timestamps, and derives SyncStatus
 * by comparing them. Remote responses, live position notifications and file-change events each set
 * their own fields and then call UpdateStatus. Because every property raises change notifications,
 * each update refreshes the bound UI.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Resources.Contracts;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public sealed partial class StrategyModel : ObservableObject
{
    /// <summary>
    /// This placeholder is the starting text for both positions and for SyncStatus, and
    /// UpdateStatus checks for it by exact string equality.
    /// </summary>
    private const string InitialPositionText = "未同步";

    public int Id { get; set; }
    [ObservableProperty] public string _name = string.Empty;
    [ObservableProperty] public string _displayName = string.Empty;
    [ObservableProperty] public string _description = string.Empty;
    [ObservableProperty] public string _symbol = string.Empty;
    [ObservableProperty] public int _maxContracts;
    [ObservableProperty] public int _barInterval;
    [ObservableProperty] public Resolution _resolution;
    [ObservableProperty] public int _initialCapital;
    [ObservableProperty] public Currencies _currency;
    [ObservableProperty] public DateTimeOffset? _lastPositionChangedTime;
    [ObservableProperty] public string _currentPositionServer = InitialPositionText;
    [ObservableProperty] public string _currentPositionLocal = InitialPositionText;
    [ObservableProperty] public DateTimeOffset? _serverPositionUpdatedAt;
    [ObservableProperty] public DateTimeOffset? _filePositionUpdatedAt;
    [ObservableProperty] public DateTimeOffset? _fileWroteAt;
    [ObservableProperty] public string _syncStatus = InitialPositionText;
    [ObservableProperty] public DateTimeOffset? _lastBarTime;
    [ObservableProperty] public decimal? _lastPrice;

    /// <summary>
    /// 使用啟動或更新時吸取的遠端 response 資料來更新策略模型。
    /// </summary>
    public Result UpdateWithResponse(StrategyWithLastLogResponse response)
    {
        Id = response.Strategy.Id;
        Name = response.Strategy.Name;
        DisplayName = response.Strategy.DisplayName;
        Description = response.Strategy.Description;
        Symbol = response.Strategy.SymbolRoot;
        MaxContracts = response.Strategy.MaxPosition;
        BarInterval = response.Strategy.BarInterval;
        // Enum.Parse throws ArgumentException when the bar type or currency text matches no
        // member, so that exception escapes this method instead of a failed Result.
        Resolution = Enum.Parse<Resolution>(response.Strategy.BarType, ignoreCase: true);
        InitialCapital = (int)response.Strategy.InitialCapital;
        Currency = Enum.Parse<Currencies>(response.Strategy.Currency, ignoreCase: true);

        // With no position log, the server position and SyncStatus keep their current values.
        if (response.PositionChange != null)
        {
            // Sets the server position and its change time, then compares it with the file's.
            UpdateWithPositionChangeLog(response.PositionChange);
            UpdateStatus();
        }

        return Result.Success;
    }

    /// <summary>
    /// 位置檔案事件更新
    /// </summary>
    public void UpdateWithFileEvent(PositionFileChangedDomainEvent domainEvent)
    {
        // The integer is stored as text so that UpdateStatus can compare it directly with the
        // server text and with the placeholder.
        CurrentPositionLocal = domainEvent.CurrentPosition.ToString();
        FilePositionUpdatedAt = domainEvent.OccurredTime.ToLocalTime();
        FileWroteAt = domainEvent.LastWroteAt;
        LastBarTime = domainEvent.DateTime;
        LastPrice = domainEvent.Price;
        UpdateStatus();
    }

    /// <summary>
    /// 執行檔案事件更新
    /// </summary>
    public void UpdateWithFileEvent(ExecutionFileChangedDomainEvent domainEvent)
    {
        // An execution event leaves CurrentPositionLocal unchanged, so the status recomputation
        // below compares the same positions as before.
        FilePositionUpdatedAt = domainEvent.OccurredTime.ToLocalTime();
        FileWroteAt = domainEvent.LastWroteAt;
        LastPrice = domainEvent.Price;
        UpdateStatus();
    }

    /// <summary>
    /// Returns the same instance so that calls can be chained after a mapping.
    /// </summary>
    public StrategyModel WithCurrentPositionLocal(int filePosition)
    {
        CurrentPositionLocal = filePosition.ToString();
        UpdateStatus();
        return this;
    }

    /// <summary>
    /// 部位變化通知更新
    /// </summary>
    public StrategyModel UpdateWithPositionChangedNotification(PositionChangedData notification)
    {
        CurrentPositionServer = notification.CurrentPosition.ToString();
        ServerPositionUpdatedAt = notification.Datetime.ToLocalTime();
        // Both timestamps take the notification's time, converted to the machine's local offset.
        LastPositionChangedTime = notification.Datetime.ToLocalTime();

        UpdateStatus();
        return this;
    }

    /// <summary>
    /// Does not recompute SyncStatus, so a caller must call UpdateStatus afterward, as
    /// UpdateWithResponse does.
    /// </summary>
    internal StrategyModel UpdateWithPositionChangeLog(PositionChangeLogResponse log)
    {
        CurrentPositionServer = log.CurrentPosition.ToString();
        // The log time is read as UTC and shown at UTC+8, for example 01:30 UTC becomes 09:30
        // +08:00.
        LastPositionChangedTime = new DateTimeOffset(log.Datetime, TimeSpan.Zero).ToOffset(TimeSpan.FromHours(8));
        return this;
    }

    internal void UpdateStatus()
    {
        // Equal texts win first. Otherwise a placeholder on either side gives 未同步, and any other
        // mismatch gives 不一致. For example, local "2" and server "2" give 已同步, local "未同步" and
        // server "2" give 未同步, and local "1" and server "2" give 不一致.
        SyncStatus = CurrentPositionLocal == CurrentPositionServer ? "已同步" :
                     CurrentPositionLocal == InitialPositionText || CurrentPositionServer == InitialPositionText ? InitialPositionText : "不一致";
    }
}
