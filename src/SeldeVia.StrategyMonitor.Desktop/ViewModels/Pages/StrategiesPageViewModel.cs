/*
 * Drives the strategies page: it loads the strategy list from the strategy center client into row
 * view models, tracks which table columns are visible and keeps a live, capped log pane. Replacing
 * Strategies triggers OnStrategiesChanged, which recomputes the counts. Log entries arrive as
 * LogEntryMessage from the messenger and are added to _allLogs on the UI dispatcher. Logs is a
 * filtered view over that collection, so toggling ShowDebugLevel only reapplies the filter.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.Views.Pages;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;

public sealed partial class StrategiesPageViewModel : ViewModel
{
    /// <summary>
    /// When this cap is exceeded, the oldest entries are dropped from the front; for example, the
    /// 5001st entry evicts the first.
    /// </summary>
    public const int MaxLogEntries = 5000;

    private readonly IStrategyCenterClient _strategyCenterClient;
    private readonly IServiceProvider _serviceProvider;
    private readonly IHostEnvironment _hostEnvironment;

    [ObservableProperty]
    public partial ObservableCollection<StrategyRowViewModel> Strategies { get; set; } = [];

    [ObservableProperty]
    public partial int TotalCount { get; set; }

    [ObservableProperty]
    public partial int SyncedCount { get; set; }

    [ObservableProperty]
    public partial int MismatchCount { get; set; }

    [ObservableProperty]
    public partial int FileNotFoundCount { get; set; }

    [ObservableProperty]
    public partial int UnsyncedCount { get; set; }

    /// <summary>
    /// Starts empty with ordinal, case-sensitive comparison until LoadVisibleColumns replaces it
    /// with the set the service returns.
    /// </summary>
    public IReadOnlySet<string> VisibleColumnKeys { get; private set; } = new HashSet<string>(StringComparer.Ordinal);

    [ObservableProperty]
    public partial string StatusMessage { get; set; } = "尚未載入";

    /// <summary>
    /// Holds every received entry, including the Trace and Debug ones the filter hides, so turning
    /// ShowDebugLevel on reveals them without anything being re-sent.
    /// </summary>
    private readonly ObservableCollection<LogEntry> _allLogs = [];

    [ObservableProperty]
    public partial bool ShowDebugLevel { get; set; }

    public ICollectionView Logs { get; }

    public event EventHandler? VisibleColumnsChanged;
    public event EventHandler? LogsAppended;

    public StrategiesPageViewModel(
        ILogger<StrategiesPageViewModel> logger,
        IStrategyCenterClient strategyCenterClient,
        IServiceProvider serviceProvider,
        IHostEnvironment hostEnvironment,
        IMessenger messenger) : base(logger)
    {
        _strategyCenterClient = strategyCenterClient;
        _serviceProvider = serviceProvider;
        _hostEnvironment = hostEnvironment;

        // With AsyncRelayCommandOptions.None, the command cannot execute again while a run is in
        // progress, so a second Refresh cannot start during a load.
        this.RefreshCommand = new AsyncRelayCommand(this.LoadAsync, AsyncRelayCommandOptions.None);
        this.ConfigureColumnsCommand = new AsyncRelayCommand(this.OpenColumnSettingsAsync, AsyncRelayCommandOptions.None);
        this.OpenLogsCommand = new RelayCommand(OpenLogs);

        // 物理 collection + Filter-only view;ShowDebugLevel 切換只 Refresh view 不重置 collection
        Logs = CollectionViewSource.GetDefaultView(_allLogs);
        Logs.Filter = o => o is LogEntry e && ShouldDisplay(e.Level);

        ClearLogsCommand = new RelayCommand(_allLogs.Clear);

        // CommunityToolkit Messenger 直接綁;Dispatcher marshal 在 OnLogEntryReceived 裡自己做。
        messenger.Register<LogEntryMessage>(this, OnLogEntryReceived);
        logger.LogInformation(
            "StrategiesPageViewModel 已建立;已訂閱 LogEntryMessage。Messenger 實例:{Hash}",
            messenger.GetHashCode());
    }

    public IAsyncRelayCommand RefreshCommand { get; }

    public IAsyncRelayCommand ConfigureColumnsCommand { get; }

    public IRelayCommand OpenLogsCommand { get; }

    public IRelayCommand ClearLogsCommand { get; }

    /// <summary>
    /// 從 ColumnSettingsService 載入欄位可見性。更新 VisibleColumnKeys 並 raise VisibleColumnsChanged。
    /// </summary>
    /// <param name="columnSettingsService">欄位設定服務</param>
    public void LoadVisibleColumns(IColumnSettingsService columnSettingsService)
    {
        this.VisibleColumnKeys = columnSettingsService.LoadVisibleKeys();
        this.VisibleColumnsChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override async Task InitializeAsync()
    {
        await this.LoadAsync().ConfigureAwait(true);
    }

    private async Task LoadAsync()
    {
        await this.IsBusyFor(this.LoadCoreAsync).ConfigureAwait(true);
    }

    private void OpenLogs()
    {
        try
        {
            // The logs folder is expected under the host content root. A missing folder warns the
            // user and returns before any process is started.
            var logsDir = Path.Combine(_hostEnvironment.ContentRootPath, "logs");

            if (!Directory.Exists(logsDir))
            {
                Logger.LogWarning("Logs 目錄不存在:{Path}", logsDir);
                System.Windows.MessageBox.Show(
                    $"Logs 目錄不存在:\n{logsDir}",
                    "開啟 Logs 目錄",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }

            // UseShellExecute lets the shell open the directory path with its default handler.
            Process.Start(new ProcessStartInfo
            {
                FileName = logsDir,
                UseShellExecute = true
            });

            Logger.LogInformation("已開啟 Logs 目錄:{Path}", logsDir);
        }
        catch (Exception ex)
        {
            // Any failure, including a failed process start, is logged and shown to the user
            // instead of escaping the command.
            Logger.LogError(ex, "開啟 Logs 目錄失敗。");
            System.Windows.MessageBox.Show(
                $"無法開啟 Logs 目錄:{ex.Message}",
                "開啟 Logs 目錄",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
        }
    }

    private async Task LoadCoreAsync()
    {
        // ConfigureAwait(true) resumes on the captured UI context, so Strategies and StatusMessage
        // are set on the UI thread.
        var result = await _strategyCenterClient.ListStrategiesAsync(default).ConfigureAwait(true);

        if (result.IsSuccess)
        {
            // Assigning a new collection, rather than changing the old one, is what fires
            // OnStrategiesChanged and refreshes the counts.
            this.Strategies = new ObservableCollection<StrategyRowViewModel>(
                result.Value.Select(source => new StrategyRowViewModel(source)));

            this.StatusMessage = $"最後更新:{DateTime.Now:yyyy-MM-dd HH:mm:ss}";

            return;
        }

        // On failure the previous Strategies list and counts stay as they were; only the status
        // text changes.
        var error = result.Error;

        Logger.LogWarning(
            "載入策略清單失敗: {Code} {Message}",
            error.Code,
            error.Message);

        this.StatusMessage = $"載入失敗:{error.Message}";
    }

    /// <summary>
    /// 欄位按鈕:開對話框 → 使用者儲存 → 從 DI 解 service 寫設定並 raise VisibleColumnsChanged。
    /// </summary>
    private async Task OpenColumnSettingsAsync()
    {
        var dialog = _serviceProvider.GetRequiredService<ColumnSettingsDialog>();

        // Owner places the modal dialog over the main window. ShowDialog blocks until the dialog
        // closes and returns true only when it was accepted.
        dialog.Owner = System.Windows.Application.Current.MainWindow;

        var saved = dialog.ShowDialog();

        if (saved == true)
        {
            // A cancelled dialog leaves VisibleColumnKeys unchanged. On save, the keys are read
            // back through the service resolved from DI.
            var svc = _serviceProvider.GetRequiredService<IColumnSettingsService>();
            LoadVisibleColumns(svc);

            Logger.LogInformation("策略表欄位設定已更新。");
        }

        await Task.CompletedTask;
    }

    // ---- CommunityToolkit Messenger handler ----

    private void OnLogEntryReceived(object recipient, LogEntryMessage message)
    {
        var entry = message.Value;

        // 改 BeginInvoke 讓 UI 不干擾背景執行緒的 log 寫入。
        var dispatcher = System.Windows.Application.Current?.Dispatcher;

        // Without Application.Current there is no dispatcher, so the entry is logged as a warning
        // and dropped.
        if (dispatcher is null)
        {
            Logger.LogWarning(
                "OnLogEntryReceived: Application.Current 為 null,無法 marshal 到 UI thread。訊息: {Message}",
                entry.Message);

            return;
        }

        // BeginInvoke queues the work and returns at once, so the sending thread never waits on
        // the UI, and every change to _allLogs happens on the UI thread.
        dispatcher.BeginInvoke(new Action(() =>
        {
            _allLogs.Add(entry);

            while (_allLogs.Count > MaxLogEntries)
            {
                _allLogs.RemoveAt(0);
            }

            // Handlers are notified only when the new entry passes the filter, so entries the view
            // hides raise nothing.
            if (ShouldDisplay(entry.Level))
            {
                LogsAppended?.Invoke(this, EventArgs.Empty);
            }
        }));
    }

    /// <summary>
    /// Trace and Debug show only while ShowDebugLevel is on; every other level always passes.
    /// </summary>
    private bool ShouldDisplay(Microsoft.Extensions.Logging.LogLevel level) => level switch
    {
        Microsoft.Extensions.Logging.LogLevel.Trace => this.ShowDebugLevel,
        Microsoft.Extensions.Logging.LogLevel.Debug => this.ShowDebugLevel,
        _ => true
    };

    // ---- 狀態統計更新 ----

    private void UpdateStatistics(IReadOnlyCollection<StrategyRowViewModel> strategies)
    {
        // Only TotalCount reflects the data. The other counts are fixed, with every row counted as
        // unsynced; for example, 12 strategies give Total 12, Unsynced 12 and 0 for the rest.
        this.TotalCount = strategies.Count;

        // 實作簡化版統計
        this.SyncedCount = 0;
        this.MismatchCount = 0;
        this.FileNotFoundCount = 0;
        this.UnsyncedCount = strategies.Count;
    }

    partial void OnStrategiesChanged(ObservableCollection<StrategyRowViewModel> value)
    {
        UpdateStatistics(value);
    }

    partial void OnShowDebugLevelChanged(bool value)
    {
        // Refresh reapplies the filter to the existing entries without rebuilding _allLogs.
        Logs.Refresh();
    }
}
