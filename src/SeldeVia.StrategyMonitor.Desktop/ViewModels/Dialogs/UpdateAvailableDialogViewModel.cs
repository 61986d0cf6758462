namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;

using Microsoft.Extensions.Logging;

/// <summary>
/// 應用程式更新可用對話框的 ViewModel。
/// 顯示版本資訊與 release notes,按下「立即更新」後下載並啟動 Velopack 安裝更新。
/// Athena 模式(IsForced=false):可跳過;Titan 模式(IsForced=true):強制更新(無跳過按鈕)。
/// 由 <c>StartupDialogCoordinator</c> 透過 <c>IContentDialogService.ShowAsync</c> 觸發,
/// 並於 <c>ContentDialog.Closing</c> 事件中呼叫 <see cref="StartDownloadAndApplyAsync"/>
/// (對話框關閉之後再開始下載,避免下載導致對話框無法關閉的 UX 問題)。
/// </summary>
/// <param name="logger">日誌記錄器。</param>
/// <param name="updates">應用程式更新服務(streamed download + ApplyAndExit)。</param>
/// <param name="info">可用更新資訊。</param>
/// <param name="isForced">是否強制更新(Titan 模式)。Athena 模式傳 false(可跳過)。</param>
public sealed partial class UpdateAvailableDialogViewModel(
    ILogger<UpdateAvailableDialogViewModel> logger,
    IUpdateService updates,
    UpdateInfo info,
    bool isForced)
    : ViewModel(logger)
{
    private readonly IUpdateService _updates = updates;

    [ObservableProperty]
    private int _downloadProgress;

    [ObservableProperty]
    private bool _isDownloading;

    [ObservableProperty]
    private bool _isCompleted;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>
    /// 可用更新資訊。
    /// </summary>
    public UpdateInfo Info { get; } = info ?? throw new ArgumentNullException(nameof(info));

    /// <summary>
    /// 是否強制更新(Titan 模式)。Athena 模式為 false(可跳過)。
    /// </summary>
    public bool IsForced { get; } = isForced;

    /// <summary>
    /// 顯示用的「目前版本」字串。
    /// </summary>
    public string CurrentVersionText => string.IsNullOrEmpty(this.Info.CurrentVersion)
        ? "(開發模式)"
        : this.Info.CurrentVersion;

    /// <summary>
    /// 顯示用的「可用版本」字串。
    /// </summary>
    public string LatestVersionText => this.Info.LatestVersion;

    /// <summary>
    /// Release notes(Markdown 格式原文)。
    /// </summary>
    public string ReleaseNotes => this.Info.ReleaseNotesMarkdown;

    /// <summary>
    /// 「暫時跳過此版本」命令(Athena 模式才會被 UI 暴露)。
    /// </summary>
    public IRelayCommand SkipCommand { get; } = new RelayCommand(() => { });

    /// <summary>
    /// 開始下載並套用更新。
    /// 由 <c>UpdateAvailableDialog</c>(Views/Dialogs)的 view code-behind 在
    /// <c>ContentDialog.Closing</c> 事件中呼叫(對話框關閉之後再開始下載,
    /// 讓使用者有視覺回饋,且不需要下載期間不能關閉對話框等複雜 UX)。
    /// </summary>
    /// <param name="cancellationToken">取消權杖。</param>
    /// <returns>非同步任務。</returns>
    public async Task StartDownloadAndApplyAsync(CancellationToken cancellationToken = default)
    {
        // A second call while a download is running returns here, so a repeated Closing event
        // cannot start a parallel download.
        if (this.IsDownloading)
        {
            return;
        }

        try
        {
            this.IsDownloading = true;
            // Clearing progress and the old error lets a retry after a failure start from a clean
            // state.
            this.DownloadProgress = 0;
            this.ErrorMessage = null;

            // Progress<T> posts its reports to the context captured when it is created, so
            // DownloadProgress is updated on the UI thread when this method runs there.
            var progress = new Progress<int>(percent =>
            {
                this.DownloadProgress = percent;
            });

            // Resuming on the captured context keeps the property setters below on the UI thread.
            await this._updates.DownloadAsync(this.Info, progress, cancellationToken).ConfigureAwait(true);

            this.IsCompleted = true;
            // Set to 100 regardless of the last reported percentage.
            this.DownloadProgress = 100;

            this.Logger.LogInformation("下載完成;即將套用並重啟。");

            this._updates.ApplyAndExit(this.Info);

            // ApplyAndExit 內部會觸發 Velopack → 不會再回到這裡(假設成功)。
            // 但保留 IsDownloading = false,以防萬一 ApplyAndExit 沒強制結束程序。
            this.IsDownloading = false;
        }
        catch (Exception ex)
        {
            // Cancellation also ends up here and is shown as an error; resetting IsDownloading
            // allows another attempt.
            this.Logger.LogError(ex, "下載 / 套用更新失敗。");
            this.ErrorMessage = ex.Message;
            this.IsDownloading = false;
        }
    }
}
