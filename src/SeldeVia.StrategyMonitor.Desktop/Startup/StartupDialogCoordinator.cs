/*
 * Shows modal dialogs during startup and whenever an update is reported, resolving a fresh dialog
 * service from a new scope for each dialog. The constructor subscribes to ShowStartupDialogMessage
 * and UpdateAvailableMessage. Their handlers discard the returned task, move onto the WPF
 * dispatcher thread, and log any failure. ShowPendingDialogsAsync is the explicit entry point: it
 * empties the startup queue one dialog at a time, then offers a restart when an installed app has
 * a downloaded update waiting. Dispose removes both messenger subscriptions.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Startup;

using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Messaging;

using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Infrastructure.Updates;
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Wpf.Ui;
using Wpf.Ui.Controls;

/// <summary>
/// 啟動畫面期對話框協調器(Desktop 端實作)。
/// 從 <see cref="StartupDialogQueue"/> 逐一出列並透過 WPF-UI 的
/// <see cref="IContentDialogService"/> 同步顯示對話框,直到佇列清空。
/// 同時處理即時 <see cref="UpdateAvailableMessage"/>(更新檢查背景任務推送)與上次重啟套用遺留的
/// <see cref="IUpdateService.HasPendingRestart"/> 提示。
/// </summary>
public sealed class StartupDialogCoordinator : IStartupDialogCoordinator, IDisposable
{
    private readonly IMessenger _messenger;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly StartupDialogQueue _queue;
    private readonly IUpdateService _updates;
    private readonly UpdateOptions _updateOptions;
    private readonly ILogger<StartupDialogCoordinator> _logger;

    /// <summary>
    /// 初始化 <see cref="StartupDialogCoordinator"/>。
    /// </summary>
    /// <param name="messenger">全域訊息匯流排。</param>
    /// <param name="scopeFactory">服務範圍工廠(每次顯示對話框解析 VM 使用)。</param>
    /// <param name="queue">啟動畫面對話框佇列。</param>
    /// <param name="updates">更新服務(檢查 <see cref="IUpdateService.HasPendingRestart"/> 狀態)。</param>
    /// <param name="updateOptions">更新設定(<see cref="UpdateOptions.IsForced"/> 決定可否跳過)。</param>
    /// <param name="logger">日誌記錄器。</param>
    public StartupDialogCoordinator(
        IMessenger messenger,
        IServiceScopeFactory scopeFactory,
        StartupDialogQueue queue,
        IUpdateService updates,
        IOptions<UpdateOptions> updateOptions,
        ILogger<StartupDialogCoordinator> logger)
    {
        this._messenger = messenger;
        this._scopeFactory = scopeFactory;
        this._queue = queue;
        this._updates = updates;
        // The options value is read once here, so the forced flag passed to later update dialogs
        // is the value seen at construction.
        this._updateOptions = updateOptions.Value;
        this._logger = logger;

        // Subscribing in the constructor means messages are handled as soon as the instance is
        // resolved, independently of ShowPendingDialogsAsync.
        this._messenger.Register<StartupDialogCoordinator, ShowStartupDialogMessage>(this, OnShowStartupDialog);
        this._messenger.Register<StartupDialogCoordinator, UpdateAvailableMessage>(this, OnUpdateAvailable);
    }

    /// <inheritdoc/>
    public async Task ShowPendingDialogsAsync()
    {
        // 先處理啟動對話框佇列
        while (this._queue.TryDequeue(out var kind))
        {
            // Each dialog is awaited before the next item is dequeued, so queued dialogs appear
            // one after another rather than stacked; staying on the captured context keeps the
            // loop on the UI thread.
            await this.ShowStartupDialogAsync(kind).ConfigureAwait(true);
        }

        // 再處理上次重啟套用是否有遺留(下次啟動時)
        if (this._updates.IsInstalled && this._updates.HasPendingRestart)
        {
            this._logger.LogInformation("偵測到先前已下載完成的更新;提示使用者重啟套用。");
            // This check runs only after the queue is empty, so the restart prompt always comes
            // after every queued startup dialog.
            await this.ShowRestartToApplyDialogAsync().ConfigureAwait(true);
        }
    }

    private void OnShowStartupDialog(StartupDialogCoordinator recipient, ShowStartupDialogMessage message)
    {
        // The messenger handler is synchronous, so the task is started and discarded; its errors
        // are handled inside the called method.
        _ = this.DispatchAndShowStartupDialogAsync(message.Value);
    }

    private void OnUpdateAvailable(StartupDialogCoordinator recipient, UpdateAvailableMessage message)
    {
        _ = this.DispatchAndShowUpdateDialogAsync(message.Info, this._updateOptions.IsForced);
    }

    private async Task DispatchAndShowStartupDialogAsync(StartupDialogKind kind)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        // With no current WPF application there is no thread to show a dialog on, so the message
        // is dropped without logging.
        if (dispatcher is null)
        {
            return;
        }

        if (!dispatcher.CheckAccess())
        {
            // When called off the UI thread, the method re-posts itself to the dispatcher and
            // returns; the re-posted call passes CheckAccess and does the actual work.
            await dispatcher.InvokeAsync(() => this.DispatchAndShowStartupDialogAsync(kind));
            return;
        }

        // The caller discards this task, so any failure is logged here, as on the update path.
        try
        {
            await this.ShowStartupDialogAsync(kind).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            this._logger.LogError(ex, "顯示啟動對話框時發生例外。");
        }
    }

    private async Task DispatchAndShowUpdateDialogAsync(UpdateInfo info, bool isForced)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher is null)
        {
            return;
        }

        if (!dispatcher.CheckAccess())
        {
            await dispatcher.InvokeAsync(() => this.DispatchAndShowUpdateDialogAsync(info, isForced));
            return;
        }

        try
        {
            await this.ShowUpdateAvailableDialogAsync(info, isForced).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            this._logger.LogError(ex, "顯示更新對話框時發生例外。");
        }
    }

    private async Task ShowStartupDialogAsync(StartupDialogKind kind)
    {
        // The scope is disposed once ShowAsync completes, so services resolved from it live only
        // as long as the dialog.
        using var scope = this._scopeFactory.CreateScope();
        var dialogService = scope.ServiceProvider.GetRequiredService<IContentDialogService>();

        ContentDialog? dialog = kind switch
        {
            StartupDialogKind.InstallSuccess => BuildInstallSuccessDialog(),
            StartupDialogKind.AfterUpdate => BuildAfterUpdateDialog(),
            _ => null,
        };

        // Unrecognized kinds are logged and skipped; when called from the queue loop, the next
        // queued item is still shown.
        if (dialog is null)
        {
            this._logger.LogWarning("未知的 StartupDialogKind:{Kind}", kind);
            return;
        }

        // The startup dialogs only have a close button, so the result carries nothing to act on.
        _ = await dialogService.ShowAsync(dialog, CancellationToken.None).ConfigureAwait(true);
    }

    private async Task ShowUpdateAvailableDialogAsync(UpdateInfo info, bool isForced)
    {
        using var scope = this._scopeFactory.CreateScope();
        var dialogService = scope.ServiceProvider.GetRequiredService<IContentDialogService>();

        // The logger and update service are resolved from the scope; info and isForced fill the
        // view model's remaining constructor parameters.
        var viewModel = ActivatorUtilities.CreateInstance<UpdateAvailableDialogViewModel>(
            scope.ServiceProvider,
            info,
            isForced);

        // The view model and a download callback that accepts a cancellation token are passed to
        // the view's wrapper, which builds the dialog.
        var dialog = UpdateAvailableDialog.WrapInContentDialog(
            viewModel,
            ct => viewModel.StartDownloadAndApplyAsync(ct));

        _ = await dialogService.ShowAsync(dialog, CancellationToken.None).ConfigureAwait(true);
    }

    private async Task ShowRestartToApplyDialogAsync()
    {
        using var scope = this._scopeFactory.CreateScope();
        var dialogService = scope.ServiceProvider.GetRequiredService<IContentDialogService>();

        var dialog = new ContentDialog
        {
            Title = "重啟以套用更新",
            Content = "先前下載的更新已備妥,是否立即重啟套用?",
            PrimaryButtonText = "立即重啟",
            CloseButtonText = "稍後",
            DefaultButton = ContentDialogButton.Primary,
        };

        dialog.Closing += (_, e) =>
        {
            // Only the primary button applies the update and exits; closing with "稍後" simply
            // dismisses the dialog.
            if (e.Result == ContentDialogResult.Primary)
            {
                this._updates.ApplyPendingAndExit();
            }
        };

        _ = await dialogService.ShowAsync(dialog, CancellationToken.None).ConfigureAwait(true);
    }

    private static ContentDialog BuildInstallSuccessDialog()
    {
        return new ContentDialog
        {
            Title = "✓ 安裝成功",
            Content = "歡迎使用 StrategyMonitor v1.5.0\n\n環境:Production(本公司正式)\n伺服器:api.monitor-service.example",
            CloseButtonText = "開始使用",
            DefaultButton = ContentDialogButton.Close,
        };
    }

    private static ContentDialog BuildAfterUpdateDialog()
    {
        return new ContentDialog
        {
            Title = "✓ 更新完成",
            Content = "應用程式已更新至最新版本,所有服務將繼續運作。",
            CloseButtonText = "確定",
            DefaultButton = ContentDialogButton.Close,
        };
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // Removes both subscriptions made in the constructor, so no dialog is triggered by
        // messages after disposal.
        this._messenger.UnregisterAll(this);
    }
}
