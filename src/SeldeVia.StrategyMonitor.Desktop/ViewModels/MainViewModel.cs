/*
 * Backs the main window: it holds a bindable list of strategies and a capped list of log entries,
 * and it turns messenger traffic from login, the file monitor and the SignalR connection into
 * state changes on them. On login it points the resource service at the configured server,
 * connects, and reloads strategies. File-change events update the strategy whose Name matches and,
 * when EnablePostPositionChange is on, forward a position change or an order to the server. Server
 * notifications find strategies by Id, update them and log. Every collection change and every
 * strategy property change recounts the per-status totals.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.Views;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using SeldeVia.StrategyMonitor.Storage.Local.Events;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels;

public sealed partial class MainViewModel : ObservableRecipient
{
    private readonly ISignalRService _signalRService;
    private readonly IFileMonitoringService _monitoringService;
    private readonly IUserSettingsStorageManager _userSettings;
    private readonly ICurrentUser _currentUser;
    private readonly IWindowService _windowService;
    private readonly IDialogService _dialogService;
    private readonly INotifications _notifications;
    /// <summary>
    /// Server API client; HandleUserLoggedInAsync gives it its base address and bearer token before
    /// any strategy list is fetched through it.
    /// </summary>
    private readonly IResourceService _resourceService;
    private readonly IConfiguration _configuration;
    private readonly IServiceProvider _serviceProvider;
    private readonly IMessenger _messenger;

    /// <summary>
    /// Every add, remove and clear happens under _strategiesLock, and each item is subscribed to
    /// OnStrategyPropertyChanged only while it is in the list.
    /// </summary>
    public ObservableCollection<StrategyModel> Strategies { get; } = [];
    /// <summary>
    /// Entries are added and removed only by dispatcher callbacks queued in Log, and cleared by
    /// ClearLogs and on login, each under _loggerLock.
    /// </summary>
    public ObservableCollection<LogItem> Logs { get; } = [];

    /// <summary>
    /// These four totals count strategies whose SyncStatus equals one of four fixed strings; a
    /// strategy with any other status is counted in none of them.
    /// </summary>
    [ObservableProperty] private int _syncedStrategyCount;
    [ObservableProperty] private int _fileNotFoundStrategyCount;
    [ObservableProperty] private int _unSyncedStrategyCount;
    [ObservableProperty] private int _diffStrategyCount;
    /// <summary>
    /// Set true after a disconnect or a failed connect on login, and false while connected or
    /// reconnecting.
    /// </summary>
    [ObservableProperty] private bool _canConnect;
    [ObservableProperty] private User _user = default!;
    [ObservableProperty] private string _signalRStatusText = ConnectionStatusText.Disconnected;
    [ObservableProperty] private string _monitorStatusText = "未啟動";
    /// <summary>
    /// Changed only by the monitor started and stopped events, not by the toggle command, so
    /// ToggleMonitorStatusAsync chooses Stop or Start from the last event received.
    /// </summary>
    [ObservableProperty] private bool _isMonitorRunning;
    [ObservableProperty] private string _monitorSwitchButtonText = "啟動監控";
    /// <summary>
    /// Gates whether file-change events are forwarded to the server; it starts false, so nothing is
    /// posted until it is turned on.
    /// </summary>
    [ObservableProperty] private bool _enablePostPositionChange;
    /// <summary>
    /// Recomputed on each heartbeat while a start time is known, and reset to zero on disconnect.
    /// </summary>
    [ObservableProperty] private TimeSpan? _connectionElapsedTime;
    /// <summary>
    /// Changing the selection re-evaluates CanDelete, enabling or disabling RemoveStrategyCommand.
    /// </summary>
    [NotifyCanExecuteChangedFor(nameof(RemoveStrategyCommand))]
    [ObservableProperty] private StrategyModel? _selectedStrategy;
    [ObservableProperty] private string _baseAddress = default!;
    [ObservableProperty] private string _title = default!;
    [ObservableProperty] private DateTime _currentTime;

    /// <summary>
    /// Set on connect and on reconnect and cleared on disconnect; while it is null, heartbeats
    /// leave ConnectionElapsedTime unchanged.
    /// </summary>
    private DateTime? _connectionStartedTime = null;
    private readonly object _strategiesLock = new();

    public MainViewModel(
        ISignalRService signalRService,
        IFileMonitoringService monitoringService,
        IUserSettingsStorageManager userSettingsStorage,
        ICurrentUser currentUser,
        IWindowService windowService,
        IDialogService dialogService,
        IResourceService resourceService,
        IConfiguration configuration,
        INotifications notifications,
        IServiceProvider serviceProvider,
        IMessenger messenger)
    {
        _signalRService = signalRService;
        _messenger = messenger;
        _monitoringService = monitoringService;
        _userSettings = userSettingsStorage;
        _currentUser = currentUser;
        _windowService = windowService;
        _dialogService = dialogService;
        _resourceService = resourceService;
        _notifications = notifications;
        _configuration = configuration;
        _serviceProvider = serviceProvider;
        RegisterHandlers();
        
        // Each collection gets its own lock so it can be changed from non-UI threads while the
        // view is bound to it: the view takes it to read, and every change holds it. Messenger
        // handlers and service callbacks may not run on the dispatcher.
        BindingOperations.EnableCollectionSynchronization(Strategies, _strategiesLock);
        BindingOperations.EnableCollectionSynchronization(Logs, _loggerLock);
    }

    /// <summary>
    /// Wires the collection-change handler and one messenger handler per message type; each message
    /// type is registered once for this recipient.
    /// </summary>
    private void RegisterHandlers()
    {
        // Keeps PropertyChanged subscriptions in step with membership: removed items are
        // unsubscribed and added items subscribed, so a strategy outside the list no longer drives
        // the totals.
        Strategies.CollectionChanged += (_, e) =>
        {
            // Unsubscribe from old strategies
            var oldStrategies = (e.OldItems?.Cast<StrategyModel>() ?? []);
            foreach (var strategy in oldStrategies)
            {
                strategy.PropertyChanged -= OnStrategyPropertyChanged;
            }

            // Subscribe to new strategies
            var newStrategies = (e.NewItems?.Cast<StrategyModel>() ?? []);
            foreach (var strategy in newStrategies)
            {
                strategy.PropertyChanged += OnStrategyPropertyChanged;
            }
            // Runs after every change, including a Clear, which leaves all four totals at zero.
            UpdateStrategyStats();
        };

        _messenger.Register<UserLoggedInMessage>(this, HandleUserLoggedInAsync);
        // Created, updated and meta-upload events all refresh with ignoreNewData left false, so
        // strategies that are new on the server are appended too.
        _messenger.Register<StrategyCreatedDomainEvent>(this, async (_, e) =>
        {
            await UpdateStrategiesAsync();
        });
        _messenger.Register<StrategyUpdatedDomainEvent>(this, async (_, e) =>
        {
            await UpdateStrategiesAsync();
        });
        _messenger.Register<MetaFilesUploadedDomainEvent>(this, async (_, e) =>
        {
            await UpdateStrategiesAsync();
        });
        // File monitor events: start and stop update the switch state, position and execution file
        // changes update a strategy and may post to the server, and watcher errors are logged.
        _messenger.Register<FileMonitorStartedDomainEvent>(this, HandleFileMonitorStartedDomainEventAsync);
        _messenger.Register<FileMonitorStoppedDomainEvent>(this, HandleFileMonitorStoppedDomainEventAsync);
        _messenger.Register<PositionFileChangedDomainEvent>(this, HandlePositionFileChangedAsync);
        _messenger.Register<ExecutionFileChangedDomainEvent>(this, HandleExecutionFileChangedAsync);
        _messenger.Register<WatcherExceptionEvent>(this, HandleWatcherExceptionEventAsync);
        
        // Server-side notifications delivered through the SignalR service: connection state,
        // version check, heartbeats, errors, and position and order updates.
        _messenger.Register<HeartbeatNotification>(this, HandleHeartbeatAsync);
        _messenger.Register<CheckVersionResultNotification>(this, HandleCheckVersionResultAsync);
        _messenger.Register<SignalRErrorNotification>(this, HandleSignalRErrorAsync);
        _messenger.Register<SignalRConnectedNotification>(this, HandleSignalRConnectedAsync);
        _messenger.Register<SignalRDisconnectedNotification>(this, HandleSignalRDisconnectedAsync);
        _messenger.Register<SignalRReconnectingNotification>(this, HandleSignalRReconnectingAsync);
        _messenger.Register<SignalRReconnectedNotification>(this, HandleSignalRReconnectedAsync);
        _messenger.Register<SignalRConnectionTerminatedNotification>(this, HandleSignalRConnectionTerminatedAsync);
        _messenger.Register<ChangePositionSuccessNotification>(this, HandleChangePositionSuccessAsync);
        _messenger.Register<PositionChangedNotification>(this, HandlePositionChangedAsync);
        _messenger.Register<OrderExecutedNotification>(this, HandleOrderExecutedAsync);
        _messenger.Register<SyncPositionNotification>(this, HandleSyncPositionAsync);
    }

    /// <summary>
    /// Any property change on any strategy, not only SyncStatus, triggers a full recount of the
    /// four totals.
    /// </summary>
    private void OnStrategyPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdateStrategyStats();
    }

    /// <summary>
    /// Merges the server list into the current one by Id. Matching strategies are updated in place,
    /// unknown ones are added unless ignoreNewData is set, and local strategies missing from the
    /// response stay. For example, with A and B listed and a response of B and C, B is updated, C
    /// is added (or skipped when ignoring new data), and A remains. On failure a message box is
    /// shown and the list is untouched.
    /// </summary>
    private async Task UpdateStrategiesAsync(bool ignoreNewData = false)
    {
        var result = await _resourceService.ListStrategiesByUserAsync(_currentUser.UserAccount);
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        foreach (var update in result.Value)
        {
            // The first strategy with the same Id is taken if several share it.
            var existingStrategy = Strategies.FirstOrDefault(s => s.Id == update.Strategy.Id);
            if (existingStrategy is not null)
            {
                existingStrategy.UpdateWithResponse(update);
            }
            else if (!ignoreNewData)
            {
                lock (_strategiesLock)
                {
                    Strategies.Add(StrategyModelMapping.MapToStrategyModel(update));
                }
            }
        }
    }

    /// <summary>
    /// Each assignment raises PropertyChanged only when the total actually changes, so the view
    /// sees just the totals that moved.
    /// </summary>
    private void UpdateStrategyStats()
    {
        SyncedStrategyCount = Strategies.Count(s => s.SyncStatus == "已同步");
        UnSyncedStrategyCount = Strategies.Count(s => s.SyncStatus == "未同步");
        FileNotFoundStrategyCount = Strategies.Count(s => s.SyncStatus == "找不到檔案");
        DiffStrategyCount = Strategies.Count(s => s.SyncStatus == "不一致");
    }
    
    [RelayCommand]
    private async Task ToggleMonitorStatusAsync()
    {
        // The call is picked from IsMonitorRunning; on failure nothing below runs.
        var result = await (IsMonitorRunning ? _monitoringService.StopAsync() : _monitoringService.StartAsync());
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }
        
        // After a successful start or stop, each strategy whose file has never been written gets
        // the not-found text as both its sync status and its local position, which also moves it
        // into FileNotFoundStrategyCount.
        foreach (var strategy in Strategies.Where(s => s.FileWroteAt is null))
        {
            strategy.SyncStatus = "找不到檔案";
            strategy.CurrentPositionLocal = "找不到檔案";
        }
    }

    [RelayCommand]
    private void ClearLogs()
    {
        lock (_loggerLock)
        {
            Logs.Clear();
        }
    }

    [RelayCommand]
    private void OpenMetaUploadDialog()
    {
        // A fresh view model is resolved from the container for each dialog, and ShowDialog blocks
        // until the dialog closes.
        new UploadMetaDialog(_serviceProvider.GetRequiredService<UploadMetaDialogViewModel>()).ShowDialog();
    }

    [RelayCommand]
    private void OpenHistoryUploadDialog()
    {
        new UploadHistoryDialog(_serviceProvider.GetRequiredService<UploadHistoryDialogViewModel>()).ShowDialog();
    }

    [RelayCommand]
    private async Task ReloadStrategiesAsync()
    {
        // The list is emptied before the fetch, so if the server call fails the list stays empty
        // until the next reload. A reset names no old items, so they are unsubscribed here.
        lock (_strategiesLock)
        {
            foreach (var strategy in Strategies)
            {
                strategy.PropertyChanged -= OnStrategyPropertyChanged;
            }
            Strategies.Clear();
        }
        // Unlike UpdateStrategiesAsync, this replaces the list outright with the server's
        // strategies, mapped to new models.
        var result = await _resourceService.ListStrategiesByUserAsync(_currentUser.UserAccount);
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        // Each add is locked and raised separately, so the totals are recounted once per strategy
        // added.
        foreach (var update in result.Value)
        {
            lock (_strategiesLock)
            {
                Strategies.Add(StrategyModelMapping.MapToStrategyModel(update));
            }
        }
    }

    /// <summary>
    /// Requires a running monitor and restarts it with a stop followed by a start; only the start
    /// result is checked and reported.
    /// </summary>
    [RelayCommand]
    private async Task SyncToServerAsync()
    {
        if (!_monitoringService.IsStarted)
        {
            LogWarning("請先啟動監控服務");
            return;
        }
        await _monitoringService.StopAsync();
        var result = await _monitoringService.StartAsync();
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
        }
    }

    [RelayCommand]
    private async Task SyncFromServerAsync()
    {
        // Refreshes only strategies already in the list; new server strategies are skipped and
        // none are removed. The debug entry follows regardless, as UpdateStrategiesAsync reports
        // failure only through a message box.
        await UpdateStrategiesAsync(ignoreNewData: true);
        LogDebug("已從伺服器取得最新策略資訊");
    }

    [RelayCommand]
    private void NewStrategy()
    {
        new StrategyEditorDialog(_serviceProvider.GetRequiredService<StrategyEditorViewModel>()).ShowDialog();
    }

    /// <summary>
    /// Does nothing for an unauthenticated user; otherwise the selection, which may be null, is
    /// passed to the editor as it is.
    /// </summary>
    [RelayCommand]
    private void EditStrategy()
    {
        if (!_currentUser.IsAuthenticated)
        {
            return;
        }
        new StrategyEditorDialog(_serviceProvider.GetRequiredService<StrategyEditorViewModel>(), SelectedStrategy).ShowDialog();
    }

    /// <summary>
    /// Asks for confirmation, deletes on the server, and removes the local item only after the
    /// server call succeeds, so a failure leaves the list unchanged.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task RemoveStrategyAsync()
    {
        // The selection may change while the request runs, so the strategy is kept here.
        var strategy = SelectedStrategy;
        if (strategy is null)
        {
            return;
        }
        if (!MessageBox.RequestConfirm($"確定要刪除策略 '{strategy.Id}' ?"))
        {
            return;
        }
        
        var result = await _resourceService.DeleteStrategyAsync(strategy.Id);
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }
        MessageBox.ShowSuccess($"策略 '{strategy.Id}' 刪除成功");
        lock (_strategiesLock)
        {
            // Removal raises CollectionChanged, which unsubscribes the strategy and recounts the
            // totals.
            Strategies.Remove(strategy);
        }
    }

    private bool CanDelete()
    {
        return SelectedStrategy is not null;
    }

    [RelayCommand]
    private void OpenSettings()
    {
        _dialogService.ShowDialog<SystemSettingsDialog>();
    }

    [RelayCommand]
    private void Quit()
    {
        (_serviceProvider.GetRequiredService<MainWindow>()).Close();
    }

    /// <summary>
    /// Public so the window can close the SignalR connection; the returned result is not inspected
    /// here.
    /// </summary>
    public async Task CloseConnectionAsync()
    {
        await _signalRService.DisconnectAsync();
    }

    [RelayCommand]
    private void ViewStrategyTransactions()
    {
        if (SelectedStrategy is null)
        {
            return;
        }
        new StrategyTransactionsDialog(_serviceProvider.GetRequiredService<StrategyTransactionsViewModel>(), SelectedStrategy).ShowDialog();
    }

    /// <summary>
    /// Clears the selected strategy's transactions on the server with no confirmation; failures are
    /// shown in a message box.
    /// </summary>
    [RelayCommand]
    private async Task ClearStrategyTransactionsAsync()
    {
        if (SelectedStrategy is null)
        {
            return;
        }
        var result = await _resourceService.ClearStrategyTransactionsAsync(SelectedStrategy!.Id);
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }
        WindowHelper.Messages.SuccessfulOperation($"策略 {SelectedStrategy.Id} 成交紀錄清除成功");
    }

    [RelayCommand]
    private async Task EstablishConnectionAsync()
    {
        // The strategy list is reloaded only after a successful connection.
        var result = await _signalRService.EstablishConnectionAsync();
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }
        await ReloadStrategiesAsync();
    }

    [RelayCommand]
    private void OpenLogDirectory()
    {
        // Opens a Logs folder beside the install location and throws InvalidOperationException
        // when that directory cannot be determined.
        var directory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ApplicationInfo.GetInstallationLocation()) ?? throw new InvalidOperationException("無法取得安裝路徑"), "Logs");
        System.Diagnostics.Process.Start("explorer.exe", directory);
    }

    [RelayCommand]
    private void OpenMultiChartsMonitoringDirectory()
    {
        // An empty or missing path is reported as an invalid-input failure instead of starting
        // Explorer.
        var path = _userSettings.Read().ThrowIfNull().Value.MultiChartsPath;
        if (string.IsNullOrEmpty(path))
        {
            MessageBox.ShowFailureResult(Result.Failure(Error.Invalid("未設定 MultiCharts 路徑")));
            return;
        }
        System.Diagnostics.Process.Start("explorer.exe", path);
    }

    [RelayCommand]
    private void OpenXQMonitoringDirectory()
    {
        var path = _userSettings.Read().ThrowIfNull().Value.XqPath;
        if (string.IsNullOrEmpty(path))
        {
            MessageBox.ShowFailureResult(Result.Failure(Error.Invalid("未設定 XQ 路徑")));
            return;
        }
        System.Diagnostics.Process.Start("explorer.exe", path);
    }

    [RelayCommand]
    private void OpenInstallLocation()
    {
        var location = System.IO.Path.GetDirectoryName(ApplicationInfo.GetInstallationLocation());
        if (string.IsNullOrEmpty(location))
        {
            MessageBox.ShowFailureResult(Result.Failure(Error.Invalid("無法取得安裝路徑")));
            return;
        }
        System.Diagnostics.Process.Start("explorer.exe", location);
    }

    /// <summary>
    /// Set true by every Log call; nothing here sets it back to false.
    /// </summary>
    public bool ShouldAutoScroll { get; set; } = false;

    /// <summary>
    /// Finds the strategy by Id, logs the fill, and sends a notification built from the incoming
    /// data with the local strategy's Name and DisplayName put in place through a record copy.
    /// </summary>
    private async void HandleOrderExecutedAsync(object recipient, OrderExecutedNotification notification)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == notification.Data.StrategyId);
        if (strategy is null)
        {
            LogWarning($"收到委託成交通知, 但找不到對應策略ID為 {notification.Data.StrategyId} 的策略, 請檢查是否已經新增策略或檔案名稱是否正確");
            return;
        }

        var contract = Extensions.AsLineNotification(notification.Data with
        {
            StrategyName = strategy.Name,
            DisplayName = strategy.DisplayName
        });
        var message = new System.Text.StringBuilder()
            .Append($"策略 {notification.Data.StrategyId} {notification.Data.StrategyName} 委託成交. ")
            .Append($"時間: {notification.Data.Datetime:yyyy-MM-dd HH:mm:ss} 商品: {notification.Data.Symbol} 買賣別:{notification.Data.Bs} 數量:{notification.Data.Qty} 價格: {notification.Data.Price}")
            .ToString();
        LogInformation(message);
        await _notifications.SendAsync(contract);
    }

    /// <summary>
    /// Position-changed and sync-position notifications update the strategy with the same method
    /// and differ only in their log text.
    /// </summary>
    private void HandlePositionChangedAsync(object recipient, PositionChangedNotification notification)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == notification.Data.StrategyId);
        if (strategy is null)
        {
            LogWarning($"收到部位變更成功通知, 但找不到對應策略ID為 {notification.Data.StrategyId} 的策略, 請檢查是否已經新增策略或檔案名稱是否正確");
            return;
        }

        var message = new System.Text.StringBuilder()
            .Append($"策略 {notification.Data.StrategyId} 部位變更成功, ")
            .Append($"目前部位: {notification.Data.CurrentPosition}, 前次部位: {notification.Data.PreviousPosition}")
            .ToString();

        strategy.UpdateWithPositionChangedNotification(notification.Data);
        LogInformation(message);
    }

    private void HandleSyncPositionAsync(object recipient, SyncPositionNotification notification)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == notification.Data.StrategyId);
        if (strategy is null)
        {
            LogWarning($"收到部位同步通知, 但找不到對應策略ID為 {notification.Data.StrategyId} 的策略, 請檢查是否已經新增策略或檔案名稱是否正確");
            return;
        }

        var message = new System.Text.StringBuilder()
            .Append($"策略 {notification.Data.StrategyId} 部位同步成功, ")
            .Append($"目前部位: {notification.Data.CurrentPosition}, 前次部位: {notification.Data.PreviousPosition}")
            .ToString();

        strategy.UpdateWithPositionChangedNotification(notification.Data);
        LogInformation(message);
    }

    /// <summary>
    /// Only failed position changes are logged, at debug level; successes produce no entry.
    /// </summary>
    private void HandleChangePositionSuccessAsync(object recipient, ChangePositionSuccessNotification notification)
    {
        if (!notification.Success)
        {
            LogDebug(notification.ErrorMessage);
        }
    }

    /// <summary>
    /// Puts the switch text and status into the running state; IsMonitorRunning now makes the
    /// toggle call Stop.
    /// </summary>
    private void HandleFileMonitorStartedDomainEventAsync(object recipient, FileMonitorStartedDomainEvent domainEvent)
    {
        IsMonitorRunning = true;
        MonitorSwitchButtonText = "停止部位監控";
        MonitorStatusText = "監控中";
        LogDebug(domainEvent.MonitorName + " - 部位檔案監控服務已啟動, 監控路徑為 " + domainEvent.MonitoringDirectory);
    }

    private void HandleFileMonitorStoppedDomainEventAsync(object recipient, FileMonitorStoppedDomainEvent domainEvent)
    {
        IsMonitorRunning = false;
        MonitorSwitchButtonText = "啟動部位監控";
        MonitorStatusText = "未啟動";
        LogDebug(domainEvent.MonitorName + " - 部位檔案監控服務已停止");
    }

    /// <summary>
    /// Logs one error entry holding the file path, the offending line and the exception text.
    /// </summary>
    private void HandleWatcherExceptionEventAsync(object recipient, WatcherExceptionEvent message)
    {
        var sb = new System.Text.StringBuilder()
            .Append($"【{message.Path}檔案解析異常】")
            .Append($" | 資料行: {message.Line}")
            .Append($" | 錯誤訊息: {message.Exception}");
        LogError(sb.ToString());
    }

    /// <summary>
    /// The four public log helpers differ only in the LogType they pass to Log.
    /// </summary>
    public void LogDebug(string message)
    {
        Log(LogType.Debug, message);
    }

    public void LogInformation(string message)
    {
        Log(LogType.Information, message);
    }

    public void LogWarning(string message)
    {
        Log(LogType.Warning, message);
    }

    public void LogError(string message)
    {
        Log(LogType.Error, message);
    }

    private readonly object _loggerLock = new ();
    private void Log(LogType type, string message)
    {
        // Trimming starts once adding would reach MaxLogs. For example, at 1999 entries the oldest
        // 500 are removed, leaving 1500 after the add. Removals and the add are both queued on the
        // dispatcher, so Count does not yet reflect pending operations. The list is read here, on
        // any thread, under the lock that each queued change holds.
        lock (_loggerLock)
        {
            if (Logs.Count + 1 >= MaxLogs)
            {
                // Take reads the first RemoveLogsCount entries now, and each queued removal holds
                // its own item; if two calls schedule the same entries before the dispatcher runs,
                // the later Remove finds nothing and returns false.
                foreach (var log in Logs.Take(RemoveLogsCount))
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(() => { lock (_loggerLock) { Logs.Remove(log); } });
                }
            }
        }
        // Queued after any removals at the same priority, so the dispatcher runs the removals
        // before this add.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(() => { lock (_loggerLock) { Logs.Add(new LogItem(type, message)); } });
        ShouldAutoScroll = true;
    }

    private const int MaxLogs = 2000;
    private const int RemoveLogsCount = 500;
    /// <summary>
    /// Matches the strategy by Name, not Id, then updates it from the event. When posting is
    /// enabled it places a market IOC order: a TradeType of exactly Buy becomes B and any other
    /// value becomes S, and Quantity is converted with an explicit int cast. Failures are logged,
    /// not shown.
    /// </summary>
    private async void HandleExecutionFileChangedAsync(object recipient, ExecutionFileChangedDomainEvent domainEvent)
    {
        var strategy = Strategies.FirstOrDefault(s => s.Name == domainEvent.StrategyName);
        LogDebug($"偵測到策略 {domainEvent.StrategyName} 成交檔案變更 [{domainEvent.FilePath}]");
        if (strategy is null)
        {
            LogWarning($"找不到對應檔案 {domainEvent.StrategyName} 的策略, 請檢查是否已經新增策略或檔案名稱是否正確");
            return;
        }
        
        strategy.UpdateWithFileEvent(domainEvent);

        if (!EnablePostPositionChange)
        {
            LogDebug($"未啟用上傳及時訊號功能");
            return;
        }
        var result = await _resourceService.PlaceOrderAsync(strategy.Id, new()
        {
            Symbol = domainEvent.Symbol,
            TradeType = domainEvent.TradeType == "Buy" ? "B" : "S",
            Quantity = (int)domainEvent.Quantity,
            PositionType = "A",
            OrderType = "Market",
            TimeInForce = "IOC",
            Price = domainEvent.Price
        });
        if (result.IsFailure)
        {
            LogError($"策略 {strategy.Id} 委託失敗. {result.Error}");
            return;
        }
        var order = result.Value;
        LogInformation($"策略 {order.StrategyId} 委託成功. 商品: {order.Symbol} 買賣別: {order.TradeType} 數量: {order.Quantity} 價格: {order.Price}");
    }

    private async void HandlePositionFileChangedAsync(object recipient, PositionFileChangedDomainEvent domainEvent)
    {
        // The strategy name is the file name without its extension, so a file named ABC.txt
        // matches the strategy named ABC.
        var strategyName = System.IO.Path.GetFileNameWithoutExtension(domainEvent.FileName);
        var strategy = Strategies.FirstOrDefault(s => s.Name == strategyName);
        LogDebug($"偵測到策略 {domainEvent.FileName} 部位檔案變更 [{domainEvent.FilePath}]");
        if (strategy is null)
        {
            LogWarning($"找不到對應檔案 {strategyName} 的策略, 請檢查是否已經新增策略或檔案名稱是否正確");
            return;
        }
        
        strategy.UpdateWithFileEvent(domainEvent);

        if (!EnablePostPositionChange)
        {
            LogDebug($"未啟用上傳及時訊號功能");
            return;
        }
        // Carries the file's current position as the target together with the file write time,
        // symbol and price, keyed by the strategy's Id.
        var request = new ChangePositionRequest()
        {
            Data = new()
            {
                StrategyId = strategy.Id,
                TargetPosition = domainEvent.CurrentPosition,
                Datetime = domainEvent.DateTime,
                LastFileWriteTime = domainEvent.LastWroteAt,
                Symbol = domainEvent.Symbol,
                Price = domainEvent.Price
            }
        };
        // The result of this call is not inspected here.
        await _signalRService.ChangePositionAsync(request);
    }

    /// <summary>
    /// Records the local connection time, marks the connection as up, then runs the version check
    /// before logging and notifying; the check's returned Result is not used.
    /// </summary>
    private async void HandleSignalRConnectedAsync(object recipient, SignalRConnectedNotification notification)
    {
        var connectionTime = DateTime.UtcNow.ToLocalTime();
        SignalRStatusText = ConnectionStatusText.Connected;
        _connectionStartedTime = connectionTime;
        CanConnect = false;
        await CheckVersionAsync();
        LogInformation(ConnectionStatusMessages.Connected);
        await _notifications.SendAsync(ConnectionStatusMessages.Connected);
    }

    /// <summary>
    /// Resets the connection state and stops file monitoring, so no file change is forwarded while
    /// disconnected.
    /// </summary>
    private async void HandleSignalRDisconnectedAsync(object recipient, SignalRDisconnectedNotification notification)
    {
        SignalRStatusText = ConnectionStatusText.Disconnected;
        _connectionStartedTime = null;
        ConnectionElapsedTime = TimeSpan.Zero;
        CanConnect = true;
        
        await _monitoringService.StopAsync();
        LogInformation(ConnectionStatusMessages.Disconnected);
        await _notifications.SendAsync(ConnectionStatusMessages.Disconnected);
    }

    /// <summary>
    /// Monitoring stops while reconnecting and is restarted by the reconnected handler.
    /// </summary>
    private async void HandleSignalRReconnectingAsync(object recipient, SignalRReconnectingNotification notification)
    {
        CanConnect = false;
        SignalRStatusText = ConnectionStatusText.Reconnecting;
        await _monitoringService.StopAsync();
        LogInformation(ConnectionStatusMessages.Reconnecting);
        await _notifications.SendAsync(ConnectionStatusMessages.Reconnecting);
    }

    /// <summary>
    /// Restores the connected state, checks the version, notifies, and then restarts file
    /// monitoring.
    /// </summary>
    private async void HandleSignalRReconnectedAsync(object recipient, SignalRReconnectedNotification notification)
    {
        var connectionTime = DateTime.Now;
        SignalRStatusText = ConnectionStatusText.Connected;
        CanConnect = false;
        _connectionStartedTime = connectionTime;
        LogInformation("重新連線成功");
        
        await CheckVersionAsync();
        
        await _notifications.SendAsync(ConnectionStatusMessages.Reconnected);
        await _monitoringService.StartAsync();
    }

    private async void HandleSignalRConnectionTerminatedAsync(object recipient, SignalRConnectionTerminatedNotification notification)
    {
        LogWarning("已被伺服器強制中斷連線");
        
        // Closes the connection from the client side; a failure is logged, and the notification is
        // sent either way.
        var terminateResult = await _signalRService.DisconnectAsync();
        if (terminateResult.IsFailure)
        {
            LogError($"中斷伺服器連線失敗. {terminateResult.Error}");
        }
        await _notifications.SendAsync(ConnectionStatusMessages.Terminated);
    }

    private async Task<Result> CheckVersionAsync(CancellationToken cancellationToken = default)
    {
        // Compares the version from the CurrentVersion setting, or 0.0.0 when it is missing; the
        // Version constructor throws when the setting is not a valid version string.
        return await _signalRService.CheckVersionAsync(new Version(_configuration["CurrentVersion"] ?? "0.0.0"), cancellationToken);
    }

    /// <summary>
    /// With a start time of 10:00 and a heartbeat at 10:05:30, elapsed time becomes 00:05:30. It
    /// then reports the latest position-file update among the strategies as a health check;
    /// strategies with no update sort last.
    /// </summary>
    private async void HandleHeartbeatAsync(object recipient, HeartbeatNotification heartbeat)
    {
        var utc = DateTimeOffset.UtcNow;
        var localNow = utc.ToLocalTime();
        if (_connectionStartedTime is not null)
        {
            ConnectionElapsedTime = localNow - _connectionStartedTime.Value;    
        }

        // 取得最近更新的部位檔案
        var recentFile = Strategies.OrderByDescending(strategy => strategy.FilePositionUpdatedAt).FirstOrDefault();
        // An empty list sends no health check; if no strategy has an update time,
        // DateTimeOffset.MinValue is sent.
        if (recentFile is null)
        {
            return;
        }
        var lastWriteTime = recentFile.FilePositionUpdatedAt ?? DateTimeOffset.MinValue;
        var result = await _signalRService.HealthCheckAsync(lastWriteTime);
        if (result.IsFailure)
        {
            LogError($"Health Check 失敗: {result.Error}");
            return;
        }
    }

    /// <summary>
    /// An invalid version shows the message and then shuts the application down on the dispatcher
    /// thread; the message is logged in both cases.
    /// </summary>
    private void HandleCheckVersionResultAsync(object recipient, CheckVersionResultNotification notification)
    {
        if (!notification.IsValid)
        {
            MessageBox.ShowFailureResult(Result.Failure(Error.Invalid(notification.Message)));
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Application.Current.Shutdown);
        }
        LogInformation(notification.Message);
    }

    private void HandleSignalRErrorAsync(object recipient, SignalRErrorNotification message)
    {
        // Severity 0 to 3 maps to Debug, Information, Warning and Error; any other value throws
        // ArgumentOutOfRangeException, and the whole notification object is formatted into the
        // text.
        Action<string> logAction = message.Severity switch
        {
            0 => LogDebug,
            1 => LogInformation,
            2 => LogWarning,
            3 => LogError,
            _ => throw new ArgumentOutOfRangeException(nameof(message))
        };
        logAction($"伺服器通知訊息: {message}");
    }

    /// <summary>
    /// Order matters here: the title is set, the resource service gets its address and token, logs
    /// are cleared, and the connection is attempted. Strategies are reloaded even when the
    /// connection fails, in which case CanConnect is turned back on.
    /// </summary>
    private async void HandleUserLoggedInAsync(object recipient, UserLoggedInMessage message)
    {
        var sb = new System.Text.StringBuilder()
            .Append($"Strategy Monitor [使用者: {message.Value.Account}]\t")
            .Append($"版本資訊 [{_configuration["CurrentVersion"]}]");
        Title = sb.ToString();
        
        var settings = _userSettings.Read().ThrowIfNull().ValueOrDefault;

        _resourceService
            .WithBaseAddress(settings.StrategyCenterUrl)
            .WithBearerToken(_currentUser.Current?.AccessToken);
        
        lock (_loggerLock)
        {
            Logs.Clear();
        }
        LogDebug($"登入成功. 帳號: {message.Value.Account}");
        
        var result = await _signalRService.EstablishConnectionAsync();
        if (result.IsFailure)
        {
            CanConnect = true;
            MessageBox.ShowFailureResult(result);
        }
        BaseAddress = settings.StrategyCenterUrl;
        // 讀取策略
        await ReloadStrategiesAsync();
    }

    /// <summary>
    /// Status texts bound to the connection indicator.
    /// </summary>
    private static class ConnectionStatusText
    {
        internal const string Connected = "已連線";
        internal const string Disconnected = "未連線";
        internal const string Reconnecting = "重新連線中...";
    }

    /// <summary>
    /// Messages written to the log and sent as notifications on connection changes.
    /// </summary>
    private static class ConnectionStatusMessages
    {
        internal const string Connected = "已成功連線至伺服器.";
        internal const string Disconnected = "已從伺服器中斷連線.";
        internal const string Reconnecting = "正在重新連線伺服器...";
        internal const string Reconnected = "重新連線成功";
        internal const string Terminated = "已被伺服器強制中斷連線";
    }

}
